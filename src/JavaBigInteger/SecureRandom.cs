/*
 * Subclasses Random so that callers of its byte, double and int methods draw from the platform
 * cryptographic generator instead of the base seeded sequence.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JavaBigInteger
{
    internal class SecureRandom:Random
    {
        private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        public SecureRandom()
			: base()
		{
		}

        public override void NextBytes(byte[] buffer)
        {
            rng.GetBytes(buffer);
        }

        protected override double Sample()
        {
            byte[] bytes = new byte[8];
            rng.GetBytes(bytes);
            // Keeping the top 53 bits and dividing by 2^53 yields a double in [0, 1); all bits set
            // gives (2^53 - 1) / 2^53, just below 1.
            return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
        }

        public override int Next()
        {
            // Because Sample stays below 1, truncation keeps results from 0 to int.MaxValue - 1.
            return (int)(Sample() * int.MaxValue);
        }
	}
}

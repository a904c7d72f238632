namespace KeyboardOverdrive.Common.LuaAPI
{
    /// <summary>
    /// Bitwise operations on integers, for scripts.
    /// </summary>
    public static class Bit
    {
        public static int And(int a, int b)
        {
            return a & b;
        }

        public static int Or(int a, int b)
        {
            return a | b;
        }

        public static int Xor(int a, int b)
        {
            return a ^ b;
        }

        public static int Not(int a)
        {
            return ~a;
        }

        public static int ShiftLeft(int a, int count)
        {
            return a << count;
        }

        public static int ShiftRight(int a, int count)
        {
            return a >> count;
        }
    }
}

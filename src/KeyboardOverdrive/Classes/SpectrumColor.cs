/*
 * Converts a wavelength in nanometres to an approximate visible-light RGB colour and keeps it in a
 * private Color. The constructor rejects out-of-range input, finds the band holding the
 * wavelength, linearly ramps one channel between 0 and 1 within that band, then scales all three
 * channels by 255.
 */
using System;
using System.Drawing;
namespace KeyboardOverdrive.Classes
{
    class SpectrumColor
    {
        private Color rgbColor;
        public int MaxWavelength => 780;
        public int MinWavelength => 350;
        public SpectrumColor(int nanometerWavelength)
        {
            // Zero passes validation and falls through to the final else, giving black.
            if (nanometerWavelength < 350 && nanometerWavelength != 0)
                throw new Exception("Wavelength can not be less than 350, unless it's zero");
            if (nanometerWavelength > 780)
                throw new Exception("Wavelength can not be greater than 780");
            double r, g, b;
            if (nanometerWavelength >= 350 && nanometerWavelength <= 439)
            {
                // Red falls from 1 at 350 to 1/90 at 439, so violet shades toward pure blue.
                r = -(nanometerWavelength - 440.0) / (440.0 - 350.0);
                g = 0.0;
                b = 1.0;
            }
            else if (nanometerWavelength >= 440 && nanometerWavelength <= 489)
            {
                r = 0.0;
                // Example: 465 gives g = 25/50 = 0.5, so the colour is (0, 128, 255), since
                // Convert.ToInt32 rounds 127.5 to the even 128.
                g = (nanometerWavelength - 440.0) / (490.0 - 440.0);
                b = 1.0;
            }
            else if (nanometerWavelength >= 490 && nanometerWavelength <= 509)
            {
                r = 0.0;
                g = 1.0;
                b = -(nanometerWavelength - 510.0) / (510.0 - 490.0);
            }
            else if (nanometerWavelength >= 510 && nanometerWavelength <= 579)
            {
                r = (nanometerWavelength - 510.0) / (580.0 - 510.0);
                g = 1.0;
                b = 0.0;
            }
            else if (nanometerWavelength >= 580 && nanometerWavelength <= 644)
            {
                r = 1.0;
                g = -(nanometerWavelength - 645.0) / (645.0 - 580.0);
                b = 0.0;
            }
            else if (nanometerWavelength >= 645 && nanometerWavelength <= 780)
            {
                r = 1.0;
                g = 0.0;
                b = 0.0;
            }
            else
            {
                r = 0;
                g = 0;
                b = 0;
            }
            // Each channel stays within 0 to 1, so every scaled value fits the 0–255 range
            // FromArgb requires, and alpha is opaque.
            rgbColor = Color.FromArgb(Convert.ToInt32(r * 255), Convert.ToInt32(g * 255), Convert.ToInt32(b * 255));
        }
    }
}

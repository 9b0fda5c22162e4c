/*
 * Formats numbers to a given count of significant digits in the invariant culture, optionally with
 * a k, M or G suffix by powers of 1000.
 */
using System;
using System.Globalization;

namespace Neon.IO
{
    public static class IType
    {
        private static readonly string[] units = { "", "k", "M", "G" };

        public static string ToStringUnit(double v, int digits)
        {
            // Rounded before the unit is chosen, so 999.9 gives "1k" and not "1E+03".
            if (v != 0)
            {
                // p is the place value of the last digit kept; e.g. v 12345 with 3 digits gives
                // exponent 4 and p 100, so v becomes 12300, which prints as 12.3k.
                double p = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(v))) - digits + 1);
                v = Math.Round(v / p) * p;
            }
            int k = 0;
            while (Math.Abs(v) >= 1000 && k < units.Length - 1)
            {
                v /= 1000;
                k++;
            }
            return ToStringReal(v, digits) + units[k];
        }

        public static string ToStringReal(double v, int digits)
        {
            return v.ToString("G" + digits, CultureInfo.InvariantCulture);
        }
    }
}

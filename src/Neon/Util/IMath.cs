using System;

namespace Neon.Util
{
    public static class IMath
    {
        public static double SnapUnit(double x)
        {
            // x = m * p with 1 <= m < 10; the step is the nearest of 1, 2, 5 and 10 times p.
            double p = Math.Pow(10, Math.Floor(Math.Log10(x)));
            double m = x / p;
            if (m < 1.5) { return p; }
            if (m < 3.5) { return 2 * p; }
            if (m < 7.5) { return 5 * p; }
            return 10 * p;
        }

        public static T Select<T>(int i, params T[] a)
        {
            return a[i];
        }
    }
}

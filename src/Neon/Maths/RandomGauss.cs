using System;

namespace Neon.Maths
{
    public static class RandomGauss
    {
        private static Random rnd = new Random();

        /// <summary>
        /// A normal sample by Box-Muller; locked because nets may be built on several threads.
        /// </summary>
        public static double randn(double mu, double std)
        {
            double u, v;
            lock (rnd)
            {
                u = 1.0 - rnd.NextDouble();
                v = rnd.NextDouble();
            }
            return mu + std * Math.Sqrt(-2.0 * Math.Log(u)) * Math.Cos(2.0 * Math.PI * v);
        }
    }
}

using System;

namespace Neon.NeuroNet
{
    /// <summary>
    /// A 3D block of values (width sx, height sy, depth channels) with a gradient for each value.
    /// </summary>
    public class Volume
    {
        public int sx, sy, depth;
        public double[] w;
        public double[] dw;

        public Volume(int sx, int sy, int depth, double c)
        {
            this.sx = sx;
            this.sy = sy;
            this.depth = depth;
            int n = sx * sy * depth;
            w = new double[n];
            dw = new double[n];
            if (c != 0)
            {
                for (int i = 0; i < n; i++) { w[i] = c; }
            }
        }

        /// <summary>
        /// The same values with gradients of its own: a worker's view of shared weights.
        /// </summary>
        public Volume Share()
        {
            var v = (Volume)MemberwiseClone();
            v.dw = new double[dw.Length];
            return v;
        }

        public int index(int x, int y, int d)
        {
            return ((sx * y) + x) * depth + d;
        }
        public double get(int x, int y, int d)
        {
            return w[index(x, y, d)];
        }
        public void set(int x, int y, int d, double v)
        {
            w[index(x, y, d)] = v;
        }

        public static Volume label(int n, int y)
        {
            var v = new Volume(1, 1, n, 0);
            v.w[y] = 1;
            return v;
        }

        public int GetPrediction()
        {
            int k = 0;
            for (int i = 1; i < w.Length; i++)
            {
                if (w[i] > w[k]) { k = i; }
            }
            return k;
        }

        public float[] GetPredictionsF()
        {
            var p = new float[w.Length];
            for (int i = 0; i < w.Length; i++) { p[i] = (float)w[i]; }
            return p;
        }
    }
}

/*
 * Max pooling layer: each depth slice is pooled on its own and the layer has no weights. forward
 * takes the largest value in each window. backward sends each output gradient to that single input
 * cell only, so the other cells of the window get zero.
 */
using System;
using Neon.NeuroNet;

namespace Neon.Filter
{
    /// <summary>
    /// Max pooling; the switches keep where in the input each max came from.
    /// </summary>
    public class PoolLayer : SlideLayer
    {
        public int[] switchx, switchy;

        public PoolLayer() : base("pool") { }
        public PoolLayer(Layer prev, int sx, int stride, int pad) : base("pool", prev, sx, stride, pad) { }

        public override Volume forward(Volume V)
        {
            in_act = V;
            var A = new Volume(out_sx, out_sy, out_depth, 0);
            // New switches each pass, so that a concurrent pass keeps its own.
            var swx = new int[A.w.Length];
            var swy = new int[A.w.Length];
            for (int d = 0; d < out_depth; d++)
            {
                for (int ay = 0, y = -pad; ay < out_sy; ay++, y += stride)
                {
                    for (int ax = 0, x = -pad; ax < out_sx; ax++, x += stride)
                    {
                        // Starting at negative infinity lets any in-range value win. A window that
                        // lies wholly in padding keeps negative infinity as its output and -1 as
                        // its switches.
                        double a = double.NegativeInfinity;
                        int winx = -1, winy = -1;
                        for (int fy = 0; fy < sy; fy++)
                        {
                            int oy = y + fy;
                            for (int fx = 0; fx < sx; fx++)
                            {
                                int ox = x + fx;
                                if (oy >= 0 && oy < V.sy && ox >= 0 && ox < V.sx)
                                {
                                    double v = V.get(ox, oy, d);
                                    if (v > a) { a = v; winx = ox; winy = oy; }
                                }
                            }
                        }
                        int n = A.index(ax, ay, d);
                        swx[n] = winx;
                        swy[n] = winy;
                        A.w[n] = a;
                    }
                }
            }
            switchx = swx;
            switchy = swy;
            out_act = A;
            return A;
        }

        public override void backward()
        {
            var V = in_act;
            Array.Clear(V.dw, 0, V.dw.Length);
            for (int n = 0; n < out_act.w.Length; n++)
            {
                // n % out_depth recovers the depth of output index n because depth is innermost in
                // the layout; e.g. out_depth 4 and n 9 give depth 1. Sums add up where one input
                // cell won several windows.
                V.dw[V.index(switchx[n], switchy[n], n % out_depth)] += out_act.dw[n];
            }
        }
    }
}

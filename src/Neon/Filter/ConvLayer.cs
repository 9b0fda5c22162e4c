/*
 * Convolution layer: forward gives each output cell the filter's products with the input window it
 * covers, plus that filter's bias. backward walks the same windows and adds the output gradient
 * into both the filter gradients and the input gradient. Volumes keep depth innermost, so position
 * (x, y) starts at ((sx * y) + x) * depth. backward relies on the in_act and out_act left by the
 * last forward on this instance.
 */
using System;
using Neon.NeuroNet;

namespace Neon.Filter
{
    public class ConvLayer : SlideLayer
    {
        public ConvLayer() : base("conv") { }
        public ConvLayer(Layer prev, int sx, int filters, int stride, int pad) : base("conv", prev, sx, stride, pad)
        {
            out_depth = filters;
            makeFilters(filters, sx, sy, in_depth);
        }

        public override Volume forward(Volume V)
        {
            in_act = V;
            var A = new Volume(out_sx, out_sy, out_depth, 0);
            for (int d = 0; d < out_depth; d++)
            {
                var f = filters[d];
                // Window origins start at -pad and step by stride; e.g. pad 1 and stride 2 give
                // origins -1, 1, 3. Cells that fall outside the input are skipped, which acts as
                // zero padding.
                for (int ay = 0, y = -pad; ay < out_sy; ay++, y += stride)
                {
                    for (int ax = 0, x = -pad; ax < out_sx; ax++, x += stride)
                    {
                        double a = 0;
                        for (int fy = 0; fy < f.sy; fy++)
                        {
                            int oy = y + fy;
                            if (oy < 0 || oy >= V.sy) { continue; }
                            for (int fx = 0; fx < f.sx; fx++)
                            {
                                int ox = x + fx;
                                if (ox < 0 || ox >= V.sx) { continue; }
                                // fi and vi point at the first depth slot of filter cell (fx, fy)
                                // and input cell (ox, oy). Filters are built with depth in_depth,
                                // so fd also runs over the input's depth.
                                int fi = ((f.sx * fy) + fx) * f.depth;
                                int vi = ((V.sx * oy) + ox) * V.depth;
                                for (int fd = 0; fd < f.depth; fd++) { a += f.w[fi + fd] * V.w[vi + fd]; }
                            }
                        }
                        A.w[A.index(ax, ay, d)] = a + biases.w[d];
                    }
                }
            }
            out_act = A;
            return A;
        }

        public override void backward()
        {
            var V = in_act;
            // The input gradient is cleared because overlapping windows below add into it. Filter
            // and bias gradients are not cleared here, so they keep adding across backward calls
            // until they are reset elsewhere.
            Array.Clear(V.dw, 0, V.dw.Length);
            for (int d = 0; d < out_depth; d++)
            {
                var f = filters[d];
                for (int ay = 0, y = -pad; ay < out_sy; ay++, y += stride)
                {
                    for (int ax = 0, x = -pad; ax < out_sx; ax++, x += stride)
                    {
                        double chain_grad = out_act.dw[out_act.index(ax, ay, d)];
                        for (int fy = 0; fy < f.sy; fy++)
                        {
                            int oy = y + fy;
                            if (oy < 0 || oy >= V.sy) { continue; }
                            for (int fx = 0; fx < f.sx; fx++)
                            {
                                int ox = x + fx;
                                if (ox < 0 || ox >= V.sx) { continue; }
                                int fi = ((f.sx * fy) + fx) * f.depth;
                                int vi = ((V.sx * oy) + ox) * V.depth;
                                for (int fd = 0; fd < f.depth; fd++)
                                {
                                    f.dw[fi + fd] += V.w[vi + fd] * chain_grad;
                                    V.dw[vi + fd] += f.w[fi + fd] * chain_grad;
                                }
                            }
                        }
                        biases.dw[d] += chain_grad;
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Neon.NeuroNet;

namespace Neon.Cuda.Maths
{
    /// <summary>
    /// Kernel bodies of the CUDA trainer; each runs once per thread t of its launch.
    /// </summary>
    public static class CudaKernels
    {
        /// <summary>
        /// A thread a sample: forward and backward of sample (start + t) % count on the net of
        /// slot t, leaving its loss, whether it was classified right, and its gradients there.
        /// </summary>
        public static void TrainSample(int t, int batch, Net[] slots, double[] X, double[] Y,
            Volume shape, int start, int count, double[] loss, double[] hit)
        {
            if (t >= batch) { return; }
            int s = (start + t) % count;
            int n = shape.w.Length;
            var x = new Volume(shape.sx, shape.sy, shape.depth, 0);
            Array.Copy(X, s * n, x.w, 0, n);
            int y = (int)Y[s];
            var out_act = slots[t].Forward(x);
            loss[t] = slots[t].Backward(y);
            hit[t] = out_act.GetPrediction() == y ? 1 : 0;
        }

        /// <summary>
        /// A thread a weight volume: the sum of its squared values times its L2 multiplier.
        /// </summary>
        public static void SquareSum(int t, List<(Volume v, double l2)> ps, double[] l2)
        {
            if (t >= ps.Count) { return; }
            double s = 0;
            foreach (double w in ps[t].v.w) { s += w * w; }
            l2[t] = s * ps[t].l2;
        }

        /// <summary>
        /// A thread a weight: the gradients of the batch's slots summed and cleared, then the
        /// trainer's momentum and L2 update.
        /// </summary>
        public static void Update(int t, int i, Volume p, double l2_mul, double[] gsum,
            List<(Volume v, double l2)>[] slots, int batch, Trainer trainer, double l2_decay)
        {
            if (t >= p.w.Length) { return; }
            double g = 0;
            for (int b = 0; b < batch; b++)
            {
                var dw = slots[b][i].v.dw;
                g += dw[t];
                dw[t] = 0;
            }
            p.dw[t] = g;
            trainer.update(p.w, p.dw, gsum, t, t + 1, l2_decay * l2_mul, batch);
        }
    }
}

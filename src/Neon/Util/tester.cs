/*
 * Checks that a CPU trainer and a GPU trainer hold matching nets after the same work.
 * check_Trainer walks both layer lists by index and asks check about each weight, activation,
 * gradient and pool-switch array, adding 1 for each part that differs. The GPU net must have at
 * least as many layers as the CPU net, with the same kind at each index, since its members are
 * read without checks.
 */
using System;
using Neon.Filter;
using Neon.NeuroNet;

namespace Neon.Util
{
    public static class tester
    {
        /// <summary>
        /// Compares the CPU and GPU nets layer by layer; prints each part that differs by more
        /// than tol, and a closing line with the count. Returns whether all agree.
        /// </summary>
        public static bool check_Trainer(Trainer cpu, CudaTrainer gpu, double tol)
        {
            int bad = 0;
            var a = cpu.net.layers;
            var b = gpu.net.layers;
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].filters != null)
                {
                    for (int f = 0; f < a[i].filters.Length; f++)
                    {
                        bad += check(i, "filter " + f, a[i].filters[f].w, b[i].filters[f].w, tol);
                    }
                    bad += check(i, "biases", a[i].biases.w, b[i].biases.w, tol);
                }
                bad += check(i, "activations", a[i].out_act.w, b[i].out_act.w, tol);
                bad += check(i, "gradients", a[i].out_act.dw, b[i].out_act.dw, tol);
                // Pool switches are positions, so they must match exactly: tol is 0, and the
                // conversion to double is only there to reuse check.
                if (a[i] is PoolLayer p)
                {
                    var q = (PoolLayer)b[i];
                    bad += check(i, "switch x", Array.ConvertAll(p.switchx, v => (double)v), Array.ConvertAll(q.switchx, v => (double)v), 0);
                    bad += check(i, "switch y", Array.ConvertAll(p.switchy, v => (double)v), Array.ConvertAll(q.switchy, v => (double)v), 0);
                }
            }
            Console.WriteLine("check_Trainer: {0} part(s) differ by more than {1}", bad, tol);
            return bad == 0;
        }

        static int check(int layer, string part, double[] a, double[] b, double tol)
        {
            // Arrays of unequal length count as differing whatever tol is. A NaN difference also
            // counts, since Math.Max passes NaN on and NaN <= tol is false. Example: {1, 2}
            // against {1, 2.5} with tol 0.1 gives 0.5, which is printed, and check returns 1.
            double max = a.Length == b.Length ? 0 : double.PositiveInfinity;
            for (int i = 0; i < a.Length && i < b.Length; i++) { max = Math.Max(max, Math.Abs(a[i] - b[i])); }
            if (max <= tol) { return 0; }
            Console.WriteLine("layer {0} {1}: largest difference {2}", layer, part, max);
            return 1;
        }
    }
}

/*
 * Rectified linear layer: forward copies positive inputs into a new volume of the same shape and
 * leaves the rest at 0.
 */
using Neon.NeuroNet;

namespace Neon.Filter
{
    public class ReluLayer : Layer
    {
        public ReluLayer() : base("relu") { }
        public ReluLayer(Layer prev) : base("relu", prev) { }

        public override Volume forward(Volume V)
        {
            in_act = V;
            var A = new Volume(V.sx, V.sy, V.depth, 0);
            for (int i = 0; i < V.w.Length; i++)
            {
                if (V.w[i] > 0) { A.w[i] = V.w[i]; }
            }
            out_act = A;
            return A;
        }

        public override void backward()
        {
            var V = in_act;
            for (int i = 0; i < V.w.Length; i++)
            {
                // The gradient passes only where the output was positive, which is where the input
                // was. It overwrites the input gradient rather than adding to it.
                V.dw[i] = out_act.w[i] <= 0 ? 0 : out_act.dw[i];
            }
        }
    }
}

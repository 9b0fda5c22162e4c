/*
 * Input layer: it passes the input volume through as its output without copying it, and it has no
 * weights and no backward step.
 */
using Neon.NeuroNet;

namespace Neon.Filter
{
    public class InputLayer : Layer
    {
        public InputLayer() : base("input") { }
        public InputLayer(int sx, int sy, int depth) : base("input")
        {
            out_sx = sx;
            out_sy = sy;
            out_depth = depth;
        }

        public override Volume forward(Volume V)
        {
            in_act = V;
            out_act = V;
            return V;
        }
    }
}

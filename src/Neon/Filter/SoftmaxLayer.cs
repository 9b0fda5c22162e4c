/*
 * Softmax output layer: forward turns the input into probabilities that sum to 1. Its own
 * backward, given the true class, is called in place of the parameterless one.
 */
using System;
using Neon.NeuroNet;
using SimpleJSON;

namespace Neon.Filter
{
    public class SoftmaxLayer : Layer
    {
        public int num_inputs;

        public SoftmaxLayer() : base("softmax") { }
        public SoftmaxLayer(Layer prev) : base("softmax")
        {
            num_inputs = prev.out_sx * prev.out_sy * prev.out_depth;
            out_sx = 1;
            out_sy = 1;
            out_depth = num_inputs;
        }

        public override Volume forward(Volume V)
        {
            in_act = V;
            var A = new Volume(1, 1, out_depth, 0);
            // The max is taken off before exp so that large inputs do not overflow.
            double amax = V.w[0];
            // This reads V.w[0] first, so at least one input is needed.
            for (int i = 1; i < out_depth; i++) { amax = Math.Max(amax, V.w[i]); }
            double esum = 0;
            for (int i = 0; i < out_depth; i++)
            {
                A.w[i] = Math.Exp(V.w[i] - amax);
                esum += A.w[i];
            }
            for (int i = 0; i < out_depth; i++) { A.w[i] /= esum; }
            out_act = A;
            return A;
        }

        /// <summary>
        /// The gradient of the log loss of class y into the input; returns that loss.
        /// </summary>
        public double backward(int y)
        {
            var x = in_act;
            for (int i = 0; i < out_depth; i++)
            {
                // With log loss the gradient is the probability minus 1 for the true class, and
                // the probability itself elsewhere; e.g. probabilities (0.7, 0.2, 0.1) with y 0
                // give (-0.3, 0.2, 0.1).
                x.dw[i] = out_act.w[i] - (i == y ? 1 : 0);
            }
            return -Math.Log(out_act.w[y]);
        }

        public override JSONNode toJSON()
        {
            var json = base.toJSON();
            json.Add("num_inputs", num_inputs);
            return json;
        }
        protected override void fromJSON(JSONNode json)
        {
            base.fromJSON(json);
            num_inputs = json["num_inputs"].AsInt;
        }
    }
}

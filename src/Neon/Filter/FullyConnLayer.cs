/*
 * Fully connected layer: each of out_depth neurons holds one weight per input value, over the
 * previous layer's sx*sy*depth values taken flat, and outputs its bias plus its dot product with
 * the input. backward spreads each neuron's output gradient into the input gradient and adds to
 * that neuron's weight gradient.
 */
using System;
using Neon.NeuroNet;
using SimpleJSON;

namespace Neon.Filter
{
    public class FullyConnLayer : Layer
    {
        public int num_inputs;

        public FullyConnLayer() : base("fc") { }
        public FullyConnLayer(Layer prev, int num_neurons) : base("fc")
        {
            num_inputs = prev.out_sx * prev.out_sy * prev.out_depth;
            out_sx = 1;
            out_sy = 1;
            out_depth = num_neurons;
            makeFilters(num_neurons, 1, 1, num_inputs);
        }

        public override Volume forward(Volume V)
        {
            in_act = V;
            var A = new Volume(1, 1, out_depth, 0);
            for (int i = 0; i < out_depth; i++)
            {
                double a = biases.w[i];
                var wi = filters[i].w;
                for (int d = 0; d < num_inputs; d++) { a += V.w[d] * wi[d]; }
                A.w[i] = a;
            }
            out_act = A;
            return A;
        }

        public override void backward()
        {
            var V = in_act;
            // Cleared because every neuron adds into each input's gradient; the weight and bias
            // gradients keep adding across calls.
            Array.Clear(V.dw, 0, V.dw.Length);
            for (int i = 0; i < out_depth; i++)
            {
                var f = filters[i];
                double chain_grad = out_act.dw[i];
                for (int d = 0; d < num_inputs; d++)
                {
                    V.dw[d] += f.w[d] * chain_grad;
                    f.dw[d] += V.w[d] * chain_grad;
                }
                biases.dw[i] += chain_grad;
            }
        }

        public override JSONNode toJSON()
        {
            var json = base.toJSON();
            // num_inputs is saved because fromJSON runs on the empty constructor and cannot derive
            // it from a previous layer.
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

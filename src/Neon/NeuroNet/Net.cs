using System.Collections.Generic;
using Neon.Filter;
using SimpleJSON;

namespace Neon.NeuroNet
{
    public class Net
    {
        public List<Layer> layers = new List<Layer>();

        /// <summary>
        /// Builds the layers from their definitions: a conv with activation "relu" gets a relu
        /// layer after it, and a softmax gets an fc layer of num_classes outputs before it.
        /// </summary>
        public void makeLayers(LayerDef[] defs)
        {
            var ls = new List<Layer>();
            foreach (var def in defs)
            {
                Layer prev = ls.Count > 0 ? ls[ls.Count - 1] : null;
                switch (def.type)
                {
                    case "input":
                        ls.Add(new InputLayer(def.out_sx, def.out_sy, def.out_depth));
                        break;
                    case "conv":
                        ls.Add(new ConvLayer(prev, def.sx, def.filters, def.stride, def.pad));
                        if (def.activation == "relu") { ls.Add(new ReluLayer(ls[ls.Count - 1])); }
                        break;
                    case "pool":
                        ls.Add(new PoolLayer(prev, def.sx, def.stride, def.pad));
                        break;
                    case "softmax":
                        ls.Add(new FullyConnLayer(prev, def.num_classes));
                        ls.Add(new SoftmaxLayer(ls[ls.Count - 1]));
                        break;
                }
            }
            layers = ls;
        }

        /// <summary>
        /// Returns the class probabilities of x.
        /// </summary>
        public Volume Forward(Volume x)
        {
            var act = x;
            foreach (var l in layers) { act = l.forward(act); }
            return act;
        }

        /// <summary>
        /// Backward pass of the last Forward for true class y; returns the loss.
        /// </summary>
        public double Backward(int y)
        {
            int n = layers.Count;
            double loss = ((SoftmaxLayer)layers[n - 1]).backward(y);
            for (int i = n - 2; i >= 0; i--) { layers[i].backward(); }
            return loss;
        }

        /// <summary>
        /// Weights and biases in a fixed order, each with its L2 decay multiplier (biases get none).
        /// </summary>
        public List<(Volume v, double l2)> Params()
        {
            var ps = new List<(Volume, double)>();
            foreach (var l in layers)
            {
                if (l.filters == null) { continue; }
                foreach (var f in l.filters) { ps.Add((f, 1)); }
                ps.Add((l.biases, 0));
            }
            return ps;
        }

        /// <summary>
        /// Other's weights and biases into this net of the same layout.
        /// </summary>
        public void Copy(Net other)
        {
            var src = other.Params();
            var dst = Params();
            for (int i = 0; i < dst.Count; i++)
            {
                src[i].v.w.CopyTo(dst[i].v.w, 0);
            }
        }

        /// <summary>
        /// A worker's net: the same weights, with activations and gradients of its own.
        /// </summary>
        public Net Share()
        {
            return new Net { layers = layers.ConvertAll(l => l.Share()) };
        }

        public JSONNode toJSON()
        {
            var json = new JSONClass();
            var ls = new JSONArray();
            foreach (var l in layers) { ls.Add(l.toJSON()); }
            json.Add("layers", ls);
            return json;
        }

        public void fromJSON(JSONNode json)
        {
            var ls = new List<Layer>();
            var jl = json["layers"];
            for (int i = 0; i < jl.Count; i++) { ls.Add(Layer.fromJSONLayer(jl[i])); }
            layers = ls;
        }
    }
}

/*
 * Base of every layer kind: it holds the output shape and the last input and output volumes.
 * Layers with weights also hold one filter volume per output channel and a biases volume with one
 * value per filter. Share makes worker copies over shared weight volumes. toJSON writes a layer,
 * and fromJSONLayer picks the subclass by layer_type and then lets it read its own fields.
 */
using System;
using Neon.Maths;
using Neon.NeuroNet;
using SimpleJSON;

namespace Neon.Filter
{
    /// <summary>
    /// One layer of a net: forward keeps its input and output, backward sends the output's
    /// gradient back into the input's and into the weights' gradients.
    /// </summary>
    public abstract class Layer
    {
        public string layer_type;
        public int out_sx, out_sy, out_depth;
        public Volume in_act, out_act;
        // Null in layers without weights.
        public Volume[] filters;
        public Volume biases;

        public abstract Volume forward(Volume V);
        public virtual void backward() { }

        protected Layer(string type)
        {
            layer_type = type;
        }
        /// <summary>
        /// Layers that keep their input's shape copy prev's output size.
        /// </summary>
        protected Layer(string type, Layer prev) : this(type)
        {
            out_sx = prev.out_sx;
            out_sy = prev.out_sy;
            out_depth = prev.out_depth;
        }

        /// <summary>
        /// A worker's copy: the same weights, with activations and gradients of its own.
        /// </summary>
        public Layer Share()
        {
            var l = (Layer)MemberwiseClone();
            // Filters and biases go through Volume.Share, so the copy can keep gradients of its
            // own. The activations are cleared because forward sets them again.
            if (filters != null)
            {
                l.filters = Array.ConvertAll(filters, f => f.Share());
                l.biases = biases.Share();
            }
            l.in_act = l.out_act = null;
            return l;
        }

        /// <summary>
        /// Gaussian weights scaled by the fan-in, and biases at 0.
        /// </summary>
        protected void makeFilters(int n, int sx, int sy, int depth)
        {
            // The standard deviation is sqrt(1 / fan-in); e.g. a 3x3 filter over depth 8 has a
            // fan-in of 72, so std is about 0.118.
            double std = Math.Sqrt(1.0 / (sx * sy * depth));
            filters = new Volume[n];
            for (int i = 0; i < n; i++)
            {
                filters[i] = new Volume(sx, sy, depth, 0);
                for (int j = 0; j < filters[i].w.Length; j++) { filters[i].w[j] = RandomGauss.randn(0, std); }
            }
            biases = new Volume(1, 1, n, 0);
        }

        public virtual JSONNode toJSON()
        {
            var json = new JSONClass();
            json.Add("layer_type", layer_type);
            json.Add("out_sx", out_sx);
            json.Add("out_sy", out_sy);
            json.Add("out_depth", out_depth);
            if (filters != null)
            {
                // The decay multipliers are written as the fixed values 0 and 1, not taken from
                // the layer, and fromJSON does not read them back.
                json.Add("l1_decay_mul", 0);
                json.Add("l2_decay_mul", 1);
                var fs = new JSONArray();
                foreach (var f in filters) { fs.Add(toJSON(f)); }
                json.Add("filters", fs);
                json.Add("biases", toJSON(biases));
            }
            return json;
        }
        protected virtual void fromJSON(JSONNode json)
        {
            out_sx = json["out_sx"].AsInt;
            out_sy = json["out_sy"].AsInt;
            out_depth = json["out_depth"].AsInt;
            // Filters are read only when they are present, so layers saved without weights load
            // with filters null.
            if (json.ContainsKey("filters"))
            {
                var fs = json["filters"];
                filters = new Volume[fs.Count];
                for (int i = 0; i < fs.Count; i++) { filters[i] = volFromJSON(fs[i]); }
                biases = volFromJSON(json["biases"]);
            }
        }

        static JSONNode toJSON(Volume v)
        {
            var json = new JSONClass();
            json.Add("sx", v.sx);
            json.Add("sy", v.sy);
            json.Add("depth", v.depth);
            var w = new JSONArray();
            foreach (double d in v.w) { w.Add(d); }
            json.Add("w", w);
            return json;
        }
        static Volume volFromJSON(JSONNode json)
        {
            var v = new Volume(json["sx"].AsInt, json["sy"].AsInt, json["depth"].AsInt, 0);
            // "w" is an array or an object keyed "0", "1", ...; the int indexer reads both.
            var w = json["w"];
            for (int i = 0; i < v.w.Length; i++) { v.w[i] = w[i].AsDouble; }
            return v;
        }

        public static Layer fromJSONLayer(JSONNode json)
        {
            Layer l;
            // The type name picks the subclass; an unknown name throws ArgumentException before
            // any field is read.
            switch (json["layer_type"].Value)
            {
                case "input": l = new InputLayer(); break;
                case "conv": l = new ConvLayer(); break;
                case "relu": l = new ReluLayer(); break;
                case "pool": l = new PoolLayer(); break;
                case "fc": l = new FullyConnLayer(); break;
                case "softmax": l = new SoftmaxLayer(); break;
                default: throw new ArgumentException("Unknown layer type " + json["layer_type"].Value);
            }
            // fromJSON is virtual, so each subclass reads its extra fields after the base shape
            // and weights.
            l.fromJSON(json);
            return l;
        }
    }
}

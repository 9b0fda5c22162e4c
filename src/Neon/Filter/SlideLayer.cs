/*
 * Base of the windowed layers: it works out the output size from the window, the stride and the
 * pad, and adds these values to the saved form.
 */
using Neon.NeuroNet;
using SimpleJSON;

namespace Neon.Filter
{
    /// <summary>
    /// A layer that slides an sx by sy window over its input, stride apart, padded by pad.
    /// </summary>
    public abstract class SlideLayer : Layer
    {
        public int sx, sy, stride, pad, in_depth;

        protected SlideLayer(string type) : base(type) { }
        protected SlideLayer(string type, Layer prev, int sx, int stride, int pad) : base(type, prev)
        {
            this.sx = sx;
            // Windows are square, so sy takes the sx given.
            this.sy = sx;
            this.stride = stride;
            this.pad = pad;
            in_depth = prev.out_depth;
            // The output size is (input + 2*pad - window) / stride + 1 with integer division; e.g.
            // input 28, pad 2, window 5 and stride 1 give 28.
            out_sx = (prev.out_sx + pad * 2 - sx) / stride + 1;
            out_sy = (prev.out_sy + pad * 2 - sy) / stride + 1;
        }

        public override JSONNode toJSON()
        {
            var json = base.toJSON();
            json.Add("sx", sx);
            json.Add("sy", sy);
            json.Add("stride", stride);
            json.Add("pad", pad);
            json.Add("in_depth", in_depth);
            return json;
        }
        protected override void fromJSON(JSONNode json)
        {
            base.fromJSON(json);
            sx = json["sx"].AsInt;
            sy = json["sy"].AsInt;
            stride = json["stride"].AsInt;
            pad = json["pad"].AsInt;
            in_depth = json["in_depth"].AsInt;
        }
    }
}

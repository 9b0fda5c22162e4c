namespace Neon.NeuroNet
{
    /// <summary>
    /// One row of a net's definition; properties so that the layer editor's grid can bind them.
    /// </summary>
    public class LayerDef
    {
        public string type { get; set; }
        public int out_sx { get; set; }
        public int out_sy { get; set; }
        public int out_depth { get; set; }
        public int sx { get; set; }
        public int filters { get; set; }
        public int stride { get; set; }
        public int pad { get; set; }
        public string activation { get; set; }
        public int num_classes { get; set; }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Neon.Filter;
using Neon.NeuroNet;

namespace NeonForm
{
    /// <summary>
    /// Edits a net as the layer definitions that make it, one grid row each.
    /// </summary>
    public partial class FormLayers : Form
    {
        public Net net;
        BindingList<LayerDef> rows = new BindingList<LayerDef>();

        public FormLayers()
        {
            InitializeComponent();
        }

        public void ReadNet(Net net)
        {
            rows = new BindingList<LayerDef>();
            foreach (Layer l in net.layers)
            {
                switch (l.layer_type)
                {
                    case "input":
                        rows.Add(new LayerDef { type = "input", out_sx = l.out_sx, out_sy = l.out_sy, out_depth = l.out_depth });
                        break;
                    case "conv":
                        ConvLayer c = (ConvLayer)l;
                        rows.Add(new LayerDef { type = "conv", sx = c.sx, filters = c.out_depth, stride = c.stride, pad = c.pad });
                        break;
                    case "relu":
                        // makeLayers puts a relu right after its conv, so it belongs to the row above.
                        rows[rows.Count - 1].activation = "relu";
                        break;
                    case "pool":
                        PoolLayer p = (PoolLayer)l;
                        rows.Add(new LayerDef { type = "pool", sx = p.sx, stride = p.stride, pad = p.pad });
                        break;
                    case "softmax":
                        // The fc before it is made again from num_classes, so it has no row.
                        rows.Add(new LayerDef { type = "softmax", num_classes = l.out_depth });
                        break;
                }
            }
            dataGridLayers.DataSource = rows;
        }

        private void onClickOK(object sender, EventArgs e)
        {
            // Commit a cell still being edited, so its value is in the rows.
            dataGridLayers.EndEdit();
            net = new Net();
            net.makeLayers(rows.ToArray());
            DialogResult = DialogResult.OK;
        }
    }
}

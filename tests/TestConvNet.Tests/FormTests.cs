/*
 * Drives the Windows Forms side without showing a window. It covers the canvas of image sets drawn
 * by NNDrawer and how a click maps to one set, and the bitmap made from a volume. It also covers
 * the layer editor, whose private OK handler is called by reflection to rebuild a net from its
 * rows of layer defs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Neon.NeuroNet;
using NeonForm;
using Xunit;

namespace TestConvNet.Tests
{
    public class FormTests
    {
        [Fact]
        public void CanvasClickFindsTheSetDrawnInThatCell()
        {
            NNDrawer.labels = CIFAR10Reader.labels;
            var cdraw = new NNDrawer();
            var canvas = new Bitmap(320, 220);
            using (var g = Graphics.FromImage(canvas))
            {
                for (int n = 0; n < 5; n++)
                {
                    // Set n is a flat grey of n * 50, and its top prediction class n.
                    var x = new Volume(32, 32, 3, n * 50 / 255.0 - 0.5);
                    var p = new float[10];
                    p[n] = 1;
                    cdraw.AddImagerSet(100 + n, x, p, n);
                    // Each set is drawn right after it is added, as the form would draw it.
                    cdraw.DrawImagerSets(g, canvas.Width, canvas.Height);
                }
            }
            // Two cells a row, two rows: the four newest sets, newest first.
            Assert.Equal(2, cdraw.colume);
            Assert.Equal(new[] { 104, 103, 102, 101 }, cdraw.imagesets.Select(s => s.num));

            // FormMain.onMouseClickCanvas's mapping of a click at (160, 120).
            int cx = 160 / 150;
            int index = (120 / 100) * cdraw.colume + cx;
            var set = cdraw.imagesets[index];
            Assert.Equal(101, set.num);
            // Set 101's grey is 1 * 50, so the pixel under the click shows the set sits where the
            // mapping says.
            Assert.Equal(50, canvas.GetPixel(160, 120).R);
        }

        [Fact]
        public void MakeBitmapGivesBackThePngsPixels()
        {
            var t = TestData.Loaded();
            t.threadClose();
            t.ReadVolume(3, out var x, out _, TestConvNet.Sample.origin);
            var bmp = NNDrawer.MakeBitmap(x, 1);
            // Pixel p of the image lies at column p % 32 and row p / 32, row by row.
            for (int p = 0; p < 1024; p++)
            {
                Assert.Equal(TestData.Pixel(3, p).ToArgb(), bmp.GetPixel(p % 32, p / 32).ToArgb());
            }
        }

        [Fact]
        public void LayerEditorRebuildsTheNetFromItsRows()
        {
            var net = new Net();
            TestConvNet.MakeTrainer(net, new Trainer());
            var form = new FormLayers();
            form.ReadNet(net);
            // onClickOK is private, so reflection calls it as the button would, on the form's
            // current rows.
            var ok = typeof(FormLayers).GetMethod("onClickOK", BindingFlags.NonPublic | BindingFlags.Instance);
            ok.Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Func<Net, string[]> layout = n => n.layers.Select(l => l.layer_type + l.out_sx + "x" + l.out_sy + "x" + l.out_depth).ToArray();
            Assert.Equal(layout(net), layout(form.net));

            var grid = form.Controls.OfType<DataGridView>().Single();
            var rows = (BindingList<LayerDef>)grid.DataSource;
            // Dropping the last pool row must still build. The net shrinks to 11 layers, and layer
            // 9's filters each take the 8 * 8 * 20 input it now gets.
            rows.Remove(rows.Last(r => r.type == "pool"));
            ok.Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.Equal(2, form.net.layers.Count(l => l.layer_type == "pool"));
            Assert.Equal(11, form.net.layers.Count);
            Assert.Equal(8 * 8 * 20, form.net.layers[9].filters[0].w.Length);
        }
    }
}

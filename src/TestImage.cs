/*
 * Classifies a single image file with the trained net and shows each stage in a TestImageForm.
 * GetBitmap loads the image and resizes it to 32x32. ReadVolume turns its pixels into a
 * three-channel volume, and MakeNet builds a net with the training layout and copies in the
 * trained weights. The forward result and class scores then go to the form. If the file cannot be
 * opened or decoded, a message box is shown instead.
 */
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Neon;
using Neon.Filter;
using Neon.NeuroNet;
using Neon.Util;


namespace TestConvNet
{
    public class TestImage
    {
        public static void OnTestImage(Net trainedNet, string pathfile)
        {
            if (GetBitmap(pathfile, out var bitmap))
            {
                var form = new TestImageForm();
                form.Show();

                var volX = ReadVolume(bitmap);
                // The volume holds its own values, so the bitmap can be released before the net is
                // built.
                bitmap.Dispose();
                form.OnReadVolume(volX);

                var net = MakeNet(volX, trainedNet);
                form.OnMakeNet(net);

                var w_out = net.Forward(volX);
                form.OnForward(w_out);

                float[] ws = w_out.GetPredictionsF();
                form.OnPredictions(ws);
            }
            else
            {
                MessageBox.Show("Image read failed.", "Image Read", MessageBoxButtons.OK);
            }
        }
        public static bool GetBitmap(string pathfile, out Bitmap bmp)
        {
            bmp = null;
            try
            {
                // Copied at the trained net's 32x32 input size, so the copy outlives the stream
                // and an image of any size fits MakeNet's layers.
                using (FileStream fs = new FileStream(pathfile, FileMode.Open))//select stream
                using (Bitmap src = new Bitmap(fs))//bitmap class gets image from stream
                {
                    bmp = new Bitmap(src, 32, 32);
                    if (bmp == null) { return false; }
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException)
            {
                return false; // a missing or non-image file
            }

            return true;
        }
        /// <summary>
        /// Same layout and scaling as TestConvNet.ReadVolume with no shift or flip: the column is
        /// the first coordinate, the row the second, and each channel value is mapped to -0.5..0.5.
        /// </summary>
        public static Volume ReadVolume(Bitmap bitmap)
        {
            int n = 3;
            int x = bitmap.Width;
            int y = bitmap.Height;
            Volume volX = new Volume(x, y, n, 0);
            for (int i = 0; i < n; i++)
            {
                for (int j0 = 0; j0 < x; j0++)
                {
                    for (int j1 = 0; j1 < y; j1++)
                    {
                        var c = bitmap.GetPixel(j0, j1);
                        double d = IMath.Select(i, new byte[] { c.R, c.G, c.B });
                        volX.set(j0, j1, i, d / 255.0 - 0.5);
                    }
                }
            }
            return volX;
        }

        /// <summary>
        /// The input size comes from the volume (32x32 after GetBitmap). The rest of the layer list
        /// matches MakeTrainer layer for layer, and Copy then takes the trained net's values.
        /// </summary>
        public static Net MakeNet(Volume x, Net trainedNet)
        {
            var layer_defs = new LayerDef[]
            {
                new LayerDef { type = "input", out_sx = x.sx, out_sy = x.sy, out_depth = 3 },
                new LayerDef { type = "conv", sx = 5, filters = 16, stride = 1, pad = 2, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "conv", sx = 5, filters = 20, stride = 1, pad = 2, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "conv", sx = 5, filters = 20, stride = 1, pad = 2, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "softmax", num_classes = 10 }
            };
            var net = new Net();
            net.makeLayers(layer_defs);
            net.Copy(trainedNet);

            return net;
        }
    }
}

/*
 * AddImagerSet turns each example into an ImageSet at the head of the list and drops the sets past
 * the cell count found at the last draw. DrawImagerSets recomputes columns and cells from the
 * canvas size, lays the sets out in row order, and draws each bitmap with its top three
 * predictions beside it. The list therefore follows the window's size one draw late.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Neon.NeuroNet;

namespace NeonForm
{
    /// <summary>
    /// Draws the latest image sets on a canvas, in cells of 150 x 100 pixels, newest first.
    /// </summary>
    public class NNDrawer
    {
        public static string[] labels;
        public List<ImageSet> imagesets = new List<ImageSet>();
        public int colume = 1;
        // Cells the canvas showed at its last draw; older sets beyond that are dropped.
        int cells = 1;
        static Font font = new Font(FontFamily.GenericSansSerif, 7f);

        public void AddImagerSet(int num, Volume x, float[] predictions, int label)
        {
            ImageSet set = new ImageSet();
            set.num = num;
            set.bmp = MakeBitmap(x, 2);
            set.label = label;
            set.SetPrediction(predictions);
            imagesets.Insert(0, set);
            if (imagesets.Count > cells)
            {
                imagesets.RemoveRange(cells, imagesets.Count - cells);
            }
        }

        public void DrawImagerSets(Graphics g, int width, int height)
        {
            // Example: a 460 x 250 canvas gives 3 columns and 2 rows, so 6 cells, and set 4 goes
            // to (150, 100). At least one cell is kept however small the canvas is.
            colume = Math.Max(1, width / 150);
            cells = colume * Math.Max(1, height / 100);
            for (int i = 0; i < imagesets.Count && i < cells; i++)
            {
                int x = (i % colume) * 150;
                int y = (i / colume) * 100;
                g.DrawImage(imagesets[i].bmp, x + 2, y + 2);
                // The bitmap is drawn at scale 2, so starting the predictions at x + 70 leaves 68
                // pixels for it, enough for a volume up to 34 wide.
                DrawPredict(g, x + 70, y + 2, imagesets[i], 3);
            }
        }

        public static Bitmap MakeBitmap(Volume v, int scale)
        {
            Bitmap bmp = new Bitmap(v.sx * scale, v.sy * scale);
            for (int y = 0; y < v.sy; y++)
            {
                for (int x = 0; x < v.sx; x++)
                {
                    // Channels 0, 1 and 2 are read as red, green and blue, so the volume needs a
                    // depth of at least 3. Each value becomes a scale x scale square of pixels.
                    Color c = Color.FromArgb(ToByte(v.get(x, y, 0)), ToByte(v.get(x, y, 1)), ToByte(v.get(x, y, 2)));
                    for (int j = 0; j < scale; j++)
                    {
                        for (int i = 0; i < scale; i++)
                        {
                            bmp.SetPixel(x * scale + i, y * scale + j, c);
                        }
                    }
                }
            }
            return bmp;
        }

        // Volumes hold pixels as -0.5..0.5.
        static int ToByte(double w)
        {
            // -0.5 gives 0 and 0.5 gives 255. 0 gives 127.5, which Math.Round takes to the even
            // 128. Values outside the range are clamped.
            return Math.Max(0, Math.Min(255, (int)Math.Round((w + 0.5) * 255)));
        }

        public static void DrawPredict(Graphics g, int x, int y, ImageSet set, int count)
        {
            // With fewer predictions than count, fewer lines are drawn, 12 pixels apart. A label
            // of -1 matches no index, so nothing is red. labels needs an entry for every class
            // index.
            count = Math.Min(count, set.order.Length);
            for (int i = 0; i < count; i++)
            {
                int k = set.order[i];
                // The true label is drawn in red so a right or wrong guess shows at a glance.
                Brush brush = k == set.label ? Brushes.Red : Brushes.Black;
                g.DrawString(string.Format("{0} {1:0.00}", labels[k], set.predicts[k]), font, brush, x, y + i * 12);
            }
        }
    }
}

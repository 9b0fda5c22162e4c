/*
 * Builds a throwaway data folder in the CIFAR-10 layout that CIFAR10Reader reads, then loads it
 * into a TestConvNet for tests. Each sample's label comes from a formula over its index. Its
 * pixels are its class colour with every channel moved by a small per-pixel noise. Loaded sets the
 * reader's static folder before it builds and loads the net.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;

// Tests share CIFAR10Reader's static folder and URLs, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestConvNet.Tests
{
    /// <summary>
    /// A small data folder in the CIFAR-10 format: each class a colour of its own.
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// Inside a thousand, labels step by 7; each thousand adds one. For example, k=3 gives
        /// 21%10=1 and k=1000 gives 7001%10=1.
        /// </summary>
        public static int Label(int k) { return (k * 7 + k / 1000) % 10; }

        static readonly int[] colours = { 0xff0000, 0x00ff00, 0x0000ff, 0xffff00, 0x00ffff, 0xff00ff, 0xffffff, 0x000000, 0x808080, 0xff8000 };

        public static Color Pixel(int k, int p)
        {
            // The noise runs from 0 to 39; k=1, p=1 gives 48%40=8. Math.Abs turns a 0 channel into
            // the noise instead of a negative value.
            int noise = (k * 31 + p * 17) % 40;
            var c = Color.FromArgb(colours[Label(k)]);
            return Color.FromArgb(Math.Abs(c.R - noise), Math.Abs(c.G - noise), Math.Abs(c.B - noise));
        }

        /// <summary>
        /// withFiles false leaves the new folder empty.
        /// </summary>
        public static string MakeFolder(bool withFiles = true)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            if (withFiles)
            {
                File.WriteAllText(Path.Combine(dir, "cifar10_labels.txt"), LabelsText());
                File.WriteAllBytes(Path.Combine(dir, "cifar10_batch_0.png"), BatchPng(0));
            }
            return dir;
        }

        public static string LabelsText()
        {
            var sb = new StringBuilder("var labels=[");
            // Each of the 50000 labels, the last too, is followed by ", ".
            for (int k = 0; k < 50000; k++) { sb.Append(Label(k)).Append(", "); }
            return sb.Append("];").ToString();
        }

        public static byte[] BatchPng(int n)
        {
            using (var bmp = new Bitmap(1024, 1000, PixelFormat.Format24bppRgb))
            using (var ms = new MemoryStream())
            {
                for (int i = 0; i < 1000; i++)
                {
                    // Row i holds sample 1000*n+i, all 1024 of its pixels on one line.
                    for (int p = 0; p < 1024; p++) { bmp.SetPixel(p, i, Pixel(1000 * n + i, p)); }
                }
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A TestConvNet as FormMain starts it, with batch 0 of the test data loaded.
        /// </summary>
        public static TestConvNet Loaded()
        {
            // This is set first, because the reader loads from this static folder.
            CIFAR10Reader.saveFolder = MakeFolder();
            var t = new TestConvNet();
            t.ResetTrainer();
            t.imageReader.LoadLabels();
            t.imageReader.LoadImages(0);
            return t;
        }
    }
}

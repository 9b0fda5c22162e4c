/*
 * Fetches CIFAR-10 labels and image batches, either from the web or from a local cache in
 * saveFolder, and unpacks them into per-batch arrays. data_lab[n] holds the 1000 label bytes of
 * batch n, and data_img[n] holds the flattened pixels of batch n's image. ReadLabels and
 * ReadImages download asynchronously and fill their slot only inside the completion handler.
 * LoadLabels and LoadImages are synchronous: they first download to a file if it is missing, then
 * parse that file. Until a slot is loaded it stays null, which is what TestConvNet.IsReady checks
 * for batch 0.
 */
using System;
using System.Net;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace TestConvNet
{
    public class CIFAR10Reader
    {
        /// <summary>
        /// Number of batches that TestConvNet draws random samples from, since its indices run from
        /// 0 to 1000 * count - 1. With 1, only batch 0 is used.
        /// </summary>
        public int count = 1;
        /// <summary>
        /// One slot for each of the 50 batches, and each slot gets 1000 labels. A slot is null
        /// until ReadLabels or LoadLabels fills it.
        /// </summary>
        public byte[][] data_lab = new byte[50][];
        /// <summary>
        /// Pixels of each batch image stored row by row. TestConvNet.ReadVolume reads image n of a
        /// batch from the 1024 entries starting at 1024 * n.
        /// </summary>
        public Color[][] data_img = new Color[50][];

        public static string[] labels = {
            "airplane",
            "car",
            "bird",
            "cat",
            "deer",
            "dog",
            "frog",
            "horse",
            "ship",
            "truck"
        };

        public static string urlLabel = @"http://cs.stanford.edu/people/karpathy/convnetjs/demo/cifar10/cifar10_labels.js";
        public static string urlImage = @"http://cs.stanford.edu/people/karpathy/convnetjs/demo/cifar10/cifar10_batch_{0}.png";
        public static string urlJson = @"http://cs.stanford.edu/people/karpathy/convnetjs/demo/cifar10_snapshot.json";
        public static string saveFolder = Path.Combine("..", "data");

        /// <summary>
        /// This is asynchronous
        /// </summary>
        /// <param name="n"></param>
        public void ReadLabels(int n)
        {
            // Labels per batch, which is also the stride between batches in the label text.
            int size = 1000;
            WebClient wc = new WebClient();
            // The handler fills data_lab[n] only when the download completes. e.Result rethrows
            // the download's error if it failed.
            wc.DownloadStringCompleted += delegate (object sender, DownloadStringCompletedEventArgs e)
            {
                string result = e.Result;
                data_lab[n] = new byte[size];
                for(int i = 0; i < size; i++)
                {
                    // Each label is one digit followed by two separator characters after a
                    // 12-character prefix, and batch n starts at label 1000n, so label i of batch
                    // n sits at offset 12 + 3 * (1000n + i); e.g. label 2 of batch 0 is at 18.
                    data_lab[n][i] = (byte)(result[12 + (size * n + i) * 3] - '0');
                }
            };
            // Returns at once, so callers must not read data_lab[n] until the handler has run.
            wc.DownloadStringAsync(new Uri(urlLabel));            
        }

        /// <summary>
        /// This is asynchronous
        /// </summary>
        /// <param name="n"></param>
        public void ReadImages(int n)
        {
            WebClient wc = new WebClient();
            wc.DownloadDataCompleted += delegate(object sender, DownloadDataCompletedEventArgs e)
            {
                using (MemoryStream ms = new MemoryStream(e.Result))
                {
                    using (Bitmap bmp = new Bitmap(ms))
                    {
                        // Stored at index y * Width + x, the same layout LoadImages uses, so both
                        // routes feed ReadVolume identically.
                        data_img[n] = new Color[bmp.Height * bmp.Width];
                        int idx = 0;
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            for (int x = 0; x < bmp.Width; x++)
                            {
                                data_img[n][idx] = bmp.GetPixel(x, y);
                                idx++;
                            }
                        }
                    }
                }
            };
            // The batch number fills the {0} placeholder of the image URL template.
            wc.DownloadDataAsync(new Uri(string.Format(urlImage, n)));
        }
        #region File Read/Write
        /// <summary>
        /// Blocking download whose text is written to the file, replacing any existing file. The
        /// target folder must already exist or StreamWriter throws.
        /// </summary>
        public static void DownloadTxt(string url, string file)
        {
            using (WebClient wc = new WebClient())
            {
                string data = wc.DownloadString(url);
                using (StreamWriter writer = new StreamWriter(file))
                {
                    writer.Write(data);
                }
            }
        }
        /// <summary>
        /// The downloaded bytes are decoded as an image and saved again as PNG, rather than written
        /// out raw.
        /// </summary>
        public static void DownloadPng(string url, string file)
        {
            using (WebClient wc = new WebClient())
            {
                using (MemoryStream ms = new MemoryStream(wc.DownloadData(url)))
                {                    
                    using (Image image = Image.FromStream(ms))
                    {
                        image.Save(file, ImageFormat.Png);
                    }
                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of ReadLabels that fills all 50 label slots from one cached text
        /// file.
        /// </summary>
        public void LoadLabels()
        {
            string file = Path.Combine(saveFolder, "cifar10_labels.txt");
            if (!File.Exists(file))
            {
                DownloadTxt(urlLabel, file);
            }
            if (File.Exists(file))
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    int size = 1000;
                    // Holds one batch of 1000 entries, each three characters wide.
                    char[] buf = new char[size * 3];
                    reader.Read(buf, 0, 12);// remove prefix
                    for (int n = 0; n < 50; n++)
                    {
                        // Batch n is read as the next 3000 characters after the 12-character
                        // prefix. Entry i is then buf[3i .. 3i+2], and only its first character is
                        // the digit. For example, label 5 of batch 1 comes from file offset 12 +
                        // 3000 + 15 = 3027.
                        reader.Read(buf, 0, size * 3);
                        data_lab[n] = new byte[size];
                        for (int i = 0; i < size; i++)
                        {
                            data_lab[n][i] = (byte)(buf[i * 3] - '0');
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Synchronous counterpart of ReadImages that reads batch n from the cached PNG,
        /// downloading it first if it is absent.
        /// </summary>
        public void LoadImages(int n)
        {
            string file = Path.Combine(saveFolder, string.Format("cifar10_batch_{0}.png", n));
            if (!File.Exists(file))
            {
                DownloadPng(string.Format(urlImage, n), file);
            }
            if (File.Exists(file))
            {
                using (FileStream fs = new FileStream(file, FileMode.Open))
                {
                    using (Bitmap bmp = new Bitmap(fs))
                    {
                        data_img[n] = new Color[bmp.Height * bmp.Width];
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            for (int x = 0; x < bmp.Width; x++)
                            {
                                data_img[n][y * bmp.Width + x] = bmp.GetPixel(x, y);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the snapshot JSON exists in saveFolder and returns its path. It does not parse
        /// the file.
        /// </summary>
        public static string LoadBuildedJson(string file)
        {
            string file2 = Path.Combine(saveFolder, file);
            if (!File.Exists(file2))
            {
                DownloadTxt(urlJson, file2);
            }
            return file2;
        }
        #endregion
    }
}

/*
 * Checks how CIFAR10Reader gets its labels and image batches. It reads them from a folder that
 * already holds them, or over HTTP from a loopback server when the folder lacks them, saving what
 * it fetches. AssertLoaded samples both kinds of data against TestData.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace TestConvNet.Tests
{
    public class ReaderTests
    {
        /// <summary>
        /// Checks every 37th label of batch 1, whose images start at 1000. It also checks every
        /// 101st pixel of image 3 in batch 0, whose images are 1024 pixels each, laid end to end.
        /// </summary>
        static void AssertLoaded(CIFAR10Reader r)
        {
            for (int i = 0; i < 1000; i += 37) { Assert.Equal(TestData.Label(1000 + i), r.data_lab[1][i]); }
            for (int p = 0; p < 1024; p += 101)
            {
                Assert.Equal(TestData.Pixel(3, p).ToArgb(), r.data_img[0][3 * 1024 + p].ToArgb());
            }
        }

        [Fact]
        public void LoadsLabelsAndBatchFromTheDataFolder()
        {
            CIFAR10Reader.saveFolder = TestData.MakeFolder();
            var t = new TestConvNet();
            t.ResetTrainer();
            t.threadClose();
            // The reader is not ready before the labels and the first batch are loaded.
            Assert.False(t.IsReady());
            t.imageReader.LoadLabels();
            t.imageReader.LoadImages(0);
            AssertLoaded(t.imageReader);
            Assert.True(t.IsReady());
        }

        [Fact]
        public void DownloadsWhatTheFolderLacks()
        {
            // Binds port 0 so the system picks a free port, then frees it for the HttpListener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            byte[] labels = Encoding.ASCII.GetBytes(TestData.LabelsText());
            byte[] batch = TestData.BatchPng(0);
            // Answers paths ending in labels.js or batch_0.png with the test data and any other
            // path with 404, until Stop makes GetContext throw.
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext c;
                    try { c = server.GetContext(); } catch (HttpListenerException) { return; }
                    string path = c.Request.Url.AbsolutePath;
                    byte[] body = path.EndsWith("labels.js") ? labels : path.EndsWith("batch_0.png") ? batch : null;
                    c.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null) { c.Response.OutputStream.Write(body, 0, body.Length); }
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();

            // The static URLs are saved here and set back in finally, so other tests see the usual
            // ones.
            string urlLabel = CIFAR10Reader.urlLabel, urlImage = CIFAR10Reader.urlImage;
            try
            {
                CIFAR10Reader.urlLabel = "http://127.0.0.1:" + port + "/cifar10_labels.js";
                CIFAR10Reader.urlImage = "http://127.0.0.1:" + port + "/cifar10_batch_{0}.png";
                string dir = TestData.MakeFolder(false);
                CIFAR10Reader.saveFolder = dir;
                var r = new CIFAR10Reader();
                r.LoadLabels();
                r.LoadImages(0);
                // The reader saves what it downloads into the folder, the labels under a .txt
                // name.
                Assert.True(File.Exists(Path.Combine(dir, "cifar10_labels.txt")));
                Assert.True(File.Exists(Path.Combine(dir, "cifar10_batch_0.png")));
                AssertLoaded(r);

                // Clearing batch 1's labels checks that ReadLabels fills them again.
                r.data_lab[1] = null;
                r.ReadLabels(1);
                var end = DateTime.Now.AddSeconds(30);
                // The labels are filled after the array is set: wait for the last one (a 4).
                while ((r.data_lab[1] == null || r.data_lab[1][999] == 0) && DateTime.Now < end) { Thread.Sleep(20); }
                AssertLoaded(r);
            }
            finally
            {
                CIFAR10Reader.urlLabel = urlLabel;
                CIFAR10Reader.urlImage = urlImage;
                server.Stop();
            }
        }
    }
}

/*
 * Runs training of the network held in testCn on one worker thread while the UI edits trainer
 * options, saves and loads JSON snapshots, and draws sample images and graphs. The constructor
 * sets up the trainer and its threads, starts ThreadRun paused, loads image batch 0 at once and
 * batches 1 to 49 on the thread pool. While unpaused, ThreadRun runs training steps and repaints
 * panels through Invoke. While paused, it runs any one-shot fnEvent that UI handlers queued. Pause
 * waits for testCn's work to stop before saves, loads and edits go ahead.
 */
using SimpleJSON;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Neon.NeuroNet;
using NeonForm;
using System.Drawing;


namespace TestConvNet
{
    public partial class FormMain : Form
    {
        public TestConvNet testCn;

        /// <summary>
        /// Read by the worker on every loop; it starts true so nothing trains until Run is pressed,
        /// and only onClickRun sets it back to false.
        /// </summary>
        public bool paused;
        public Thread workerThread;
        /// <summary>
        /// Loop flag for ThreadRun; clearing it on close also stops the background image loading.
        /// </summary>
        public bool runThread;

        public enum GraphType { Loss, Test };

        public NNDrawer cdraw = new NNDrawer();
        /// <summary>
        /// One-shot action that ThreadRun calls in its paused branch and then sets to null, so
        /// trainer work queued by handlers runs on the same thread that called InitDevice; a second
        /// assignment before it runs replaces the first.
        /// </summary>
        public Action fnEvent;
        public GraphType graphType;
        public string pathfileJSON;
        public string pathfileImage;
        /// <summary>
        /// Best validation average seen while autosave is on; onPaintGraph resets it to 0 whenever
        /// autosave is off or no file path is set.
        /// </summary>
        public double maxTestAve;

        void ThreadRun()
        {
            Random rand = new Random();
            // Device setup is done on this thread before the first training step.
            testCn.trainer.InitDevice();

            while (runThread)
            {
                if (!paused)
                {
                    // One training step per loop, on CUDA or on the CPU path as the checkbox says
                    // when the step starts.
                    if (checkBoxCuda.Checked) testCn.RunTrainCuda(rand, checkOnlyTest.Checked);
                    else testCn.RunTrain(rand, checkOnlyTest.Checked);

                    if (testCn.newSnapImage)
                    {
                        RefreshPanel(panelCanvas);
                        RefreshPanel(panelGraph);
                    }
                    // The text panel is repainted every fourth step (step 8 yes, step 9 no), or
                    // after every step in only-test mode.
                    if (testCn.step_num % 4 == 0 || checkOnlyTest.Checked)
                    {
                        RefreshPanel(panelTextUp);
                    }
                }
                else
                {

                    // Paused loop polls every 200 ms.
                    Thread.Sleep(200);
                    if (fnEvent != null)
                    {
                        fnEvent();
                        fnEvent = null;
                    }

                    // A snapshot made just before pausing is still drawn.
                    if (testCn.newSnapImage)
                    {
                        RefreshPanel(panelCanvas);
                    }
                }
            }
        }

        void RefreshPanel(Panel panel)
        {
            // Invoke blocks the worker until the UI thread has painted, so training cannot run
            // ahead of drawing.
            if (panel.InvokeRequired)
            {
                Action<Panel> refresh = this.RefreshPanel;
                this.Invoke(refresh, panel); // 等待该线程繪製完成
                return;
            }
            panel.Refresh();
        }

        private void UpdateOpt()
        {
            // Each Parse throws on text that is not a number; fields parsed before the bad one
            // have already been changed.
            testCn.trainer.LearningRate = float.Parse(textLearningRate.Text);
            testCn.trainer.Momentum = float.Parse(textMomentum.Text);
            testCn.trainer.BatchSize = int.Parse(textBatchSize.Text);
            testCn.trainer.L2Decay = float.Parse(textWeightDecay.Text);
        }

        private void ReadOpt()
        {
            // N6 then TrimEnd keeps only needed decimals: 0.01 gives "0.010000" then "0.01", while
            // 1 gives "1.000000" then "1." with the point left.
            textLearningRate.Text = testCn.trainer.LearningRate.ToString("N6").TrimEnd('0');
            textMomentum.Text = testCn.trainer.Momentum.ToString("N6").TrimEnd('0');
            textBatchSize.Text = testCn.trainer.BatchSize.ToString();
            textWeightDecay.Text = testCn.trainer.L2Decay.ToString("N6").TrimEnd('0');
            textInfo.Text = testCn.GetInfo();

        }

        private void Pause()
        {
            // Does nothing if already paused; otherwise it blocks the UI thread 500 ms, then polls
            // workLived(0) every 100 ms until it is false.
            if (!paused)
            {
                paused = true;
                buttonRun.Text = "Run";
                Thread.Sleep(500);
                while (testCn.workLived(0))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        private JSONNode MakeJson()
        {
            return testCn.toJSON();
        }

        private void ReadJson(JSONNode json)
        {
            // Loads state, copies its options into the text boxes, restarts threads with the
            // current thread count, redraws the graph, and queues the filter upload for the
            // worker's next paused loop.
            testCn.fromJSON(json);
            ReadOpt();
            int threadnum = int.Parse(textThreadNum.Text);
            testCn.threadStart(threadnum);
            RefreshPanel(panelGraph);
            fnEvent = testCn.trainer.CopyToDeviceFilters;

        }

        public FormMain()
        {
            InitializeComponent();
            NNDrawer.labels = CIFAR10Reader.labels;
            testCn = new TestConvNet();
            // UpdateOpt then writes the designer defaults (0.01, 0.9, 4, 0.0001) into the new
            // trainer.
            testCn.ResetTrainer();
            UpdateOpt();
            int threadnum = int.Parse(textThreadNum.Text);
            testCn.threadStart(threadnum);

            runThread = true;
            paused = true;
            workerThread = new Thread(ThreadRun);
            workerThread.Start();

            // 先開始讀第1張來顯示
            testCn.imageReader.LoadLabels();
            // Batch 0 is loaded synchronously so something can be shown at once; count rises by
            // one after each later batch, reaching 50.
            testCn.imageReader.LoadImages(0);
            testCn.imageReader.count = 1;

            System.Threading.ThreadPool.QueueUserWorkItem(delegate (object status)
            {
                for (int i = 1; i < 50; i++)
                {
                    testCn.imageReader.LoadImages(i);
                    testCn.imageReader.count = i + 1;
                    // Checked after each load, so closing the form ends loading after the batch in
                    // progress.
                    if (!runThread)
                    {
                        return;
                    }
                    RefreshPanel(panelTextUp);
                }
            });

        }

        private void onResizeMainForm(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            // The canvas fills the rest of the window with 25 and 50 pixel margins; for a form
            // width of 835, 835-388-25 gives 422. Sizes of 100 or less are ignored.
            int defineX = control.Width - panelCanvas.Location.X - 25;
            int defineY = control.Height - panelCanvas.Location.Y - 50;

            if (defineX > 100 && defineY > 100)
            {
                panelCanvas.Width = defineX;
                panelCanvas.Height = defineY;
            }
        }

        private void onClosedMainForm(object sender, FormClosedEventArgs e)
        {
            // The flag is cleared first so ThreadRun's loop ends; the Join loop pumps messages so
            // the worker's pending Invoke repaints can still finish.
            runThread = false;
            testCn.threadClose();

            if (workerThread != null)
            {
                while (!workerThread.Join(100))
                {
                    Application.DoEvents();
                }
                workerThread = null;
            }

        }

        private void onClickRun(object sender, EventArgs e)
        {

            if (paused)
            {
                // Run is ignored until testCn reports ready.
                if (!testCn.IsReady())
                {
                    return;
                }

                // The upload is queued before paused is cleared.
                fnEvent = testCn.trainer.CopyToDeviceFilters;
                buttonRun.Text = "Stop";
                Thread.Sleep(10);
                paused = false;
            }
            else
            {
                Pause();
            }
        }

        private void onClickChange(object sender, EventArgs e)
        {
            UpdateOpt();
        }

        private void onPaintCanvas(object sender, PaintEventArgs e)
        {
            // The flag is consumed here, so each new snapshot is added to the drawer once, then
            // every stored set is drawn.
            if (testCn.newSnapImage)
            {
                testCn.newSnapImage = false;
                cdraw.AddImagerSet(testCn.now_n, testCn.now_x, testCn.now_w, testCn.now_y);
            }
            cdraw.DrawImagerSets(e.Graphics, panelCanvas.Width, panelCanvas.Height);
        }

        private void onPaintTextUp(object sender, PaintEventArgs e)
        {
            textInfo.Text = testCn.GetInfo();
            labelImageCount.Text = "ImageCount: " + testCn.imageReader.count;

        }

        private void onPaintGraph(object sender, PaintEventArgs e)
        {

            switch (graphType)
            {
                case GraphType.Loss:
                    GraphDrawer.DrawGraph(e.Graphics, panelGraph, testCn.xlossGraph);
                    break;
                case GraphType.Test:
                    GraphDrawer.DrawGraph(e.Graphics, panelGraph, testCn.valAccGraph);
                    break;
            }

            //判定自動存檔
            if (checkBoxAutoSave.Checked && pathfileJSON != null)
            {
                double ave = testCn.valAccWindow.average;
                if (maxTestAve < ave)
                {
                    maxTestAve = ave;
                    labelSaveAge.Text = string.Format("save stap: {0}", testCn.step_num);
                    JSONNode json = MakeJson();
                    JsonIO.SaveJSON(pathfileJSON, json);
                }
            }
            else
            {
                maxTestAve = 0;
            }

        }

        private void onClickSaveJSON(object sender, EventArgs e)
        {
            Pause();
            // With no file chosen yet, the dialog starts in ..\save under the current directory;
            // the callback records the path and title and returns the JSON to write.
            Util.SaveJsonDialog(pathfileJSON ?? Path.Combine(Directory.GetCurrentDirectory(), "..\\save"), (file) =>
            {
                pathfileJSON = file;
                this.Text = string.Format("FormMain ({0})", pathfileJSON);
                return MakeJson();
            });
        }

        private void onClickLoadJSON(object sender, EventArgs e)
        {
            Pause();
            Util.OpenJsonDialog(pathfileJSON ?? Path.Combine(Directory.GetCurrentDirectory(), "..\\save"), (json, file) =>
            {
                pathfileJSON = file;
                this.Text = string.Format("FormMain ({0})", pathfileJSON);
                ReadJson(json);
            });
        }

        private void onClickLoadBuilded(object sender, EventArgs e)
        {
            Pause();
            JSONNode json;
            // After ReadJson sets options from the snapshot, fixed values replace them in the text
            // boxes and UpdateOpt pushes them to the trainer.
            if (JsonIO.LoadJSON(CIFAR10Reader.LoadBuildedJson("cifar10_snapshot.json"), out json))
            {
                ReadJson(json);
                textLearningRate.Text = "0.0001";
                textMomentum.Text = "0.9";
                textBatchSize.Text = "2";
                textWeightDecay.Text = "0.00001";
                UpdateOpt();
            }
        }

        private void onClickTestImg(object sender, EventArgs e)
        {
            int n = int.Parse(textTestImg.Text);
            testCn.OnTest(n);
        }

        private void onClickTrainImg(object sender, EventArgs e)
        {
            int n = int.Parse(textTestImg.Text);
            testCn.OnTrain(n);
        }
        private void onMouseClickCanvas(object sender, MouseEventArgs e)
        {
            // The canvas is taken as a grid of 150 by 100 cells: a click at (320, 250) gives
            // column 2, row 2, index 2*colume+2; that set's image number feeds the Test and Train
            // buttons.
            int x = e.X / 150;
            int index = (e.Y / 100) * cdraw.colume + x;
            if (index < cdraw.imagesets.Count)
            {
                ImageSet imgset = cdraw.imagesets[index];
                textTestImg.Text = imgset.num.ToString();
            }
        }

        private void onClickSmartTrain(object sender, EventArgs e)
        {
            int n = int.Parse(textTestImg.Text);
            testCn.OnTrainSmart(n);
        }

        private void onClickThreadNum(object sender, EventArgs e)
        {
            // Restarts testCn's threads with the count typed in.
            int n = int.Parse(textThreadNum.Text);
            testCn.threadStart(n);
        }

        private void onClickTestImage(object sender, EventArgs e)
        {
            string path = pathfileImage ?? Directory.GetCurrentDirectory();
            OpenFileDialog f = new OpenFileDialog();
            f.InitialDirectory = path;
            f.Filter = "All files (*.*)|*.*";
            f.RestoreDirectory = true;
            if (f.ShowDialog() == DialogResult.OK)
            {
                pathfileImage = f.FileName;
                // The chosen file is tested against the current net without pausing training.
                TestImage.OnTestImage(testCn.net, pathfileImage);
            }
        }

        private void onClickGraphToggle(object sender, EventArgs e)
        {
            switch (graphType)
            {
                case GraphType.Loss:
                    graphType = GraphType.Test;
                    buttonGraphToggle.Text = "Test";
                    break;
                case GraphType.Test:
                    graphType = GraphType.Loss;
                    buttonGraphToggle.Text = "Loss";
                    break;

            }
            RefreshPanel(panelGraph);
        }

        private void onClickGraphClear(object sender, EventArgs e)
        {
            // Both graphs are reset with the same arguments; no repaint is requested here.
            testCn.xlossGraph.reset(0, 1);
            testCn.valAccGraph.reset(0, 1);
        }

        private void buttonEditNet_Click(object sender, EventArgs e)
        {
            // The editor starts from the current net; on OK its net goes through the same ReadJson
            // path as a loaded file.
            FormLayers form = new FormLayers();
            form.ReadNet(testCn.net);
            if (form.ShowDialog()==DialogResult.OK)
            {
                Pause();
                JSONNode json = form.net.toJSON();
                ReadJson(json);
                this.Text = "FormMain  (From NetEditor)";
            }
        }

        private void checkBoxCuda_CheckedChanged(object sender, EventArgs e)
        {
            Pause();
            
            // The copy direction is read from the checkbox when the worker runs this: checked
            // copies filters to the device, unchecked copies them back to the host.
            this.fnEvent = () =>
            {
                CudaTrainerIN tr = testCn.trainer;
                if (checkBoxCuda.Checked)
                {
                    tr.CopyToDeviceFilters();
                }
                else
                {
                    tr.CopyToHostFilters();
                }
            };
        }

        private void buttonTest_Click(object sender, EventArgs e)
        {
            // Test runs at once on the UI thread; ProcessTest then waits for the worker's paused
            // loop.
            TestCudaTrainer.Test(testCn);
            fnEvent = TestCudaTrainer.ProcessTest;
        }
    }
}

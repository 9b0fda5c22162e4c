/*
 * Trains and tests a CIFAR-10 classifier, using CIFAR10Reader's data and a CudaTrainerIN. RunTrain
 * queues WorkUnits that the worker threads started by threadStart take through workDequeue and
 * pass to trainImage, each worker through its own trainer instance. RunTrainCuda instead hands 100
 * prepared samples to the trainer in a single call. Both paths feed the moving windows and graphs
 * read by GetInfo, toJSON and the UI, and testImage publishes its latest example in the now_*
 * fields, as trainImage does for snapshot units. ResetTrainer must run before any training,
 * because it builds the net, trainer, workers and sample arrays. workQueue's SyncRoot guards the
 * queue, workingCount and the workers' counter updates.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;

using Neon;
using Neon.IO;
using Neon.Util;
using Neon.NeuroNet;

using SimpleJSON;


namespace TestConvNet
{
    public class TestConvNet
    {
        public Net net;
        public CudaTrainerIN trainer;
        public CIFAR10Reader imageReader = new CIFAR10Reader();
        /// <summary>
        /// step_num counts examples seen, and is shown by GetInfo and saved as "age". step_count
        /// counts worker steps since RunTrain's last periodic test and is reset at 100.
        /// </summary>
        public int step_num;
        public int step_count;

        /// <summary>
        /// Result of the latest trainGp from any worker, which GetInfo reads for its timings.
        /// </summary>
        public TrainLoss stats;

        public TrainingWindow xLossWindow = new TrainingWindow(100);
        public TrainingWindow wLossWindow = new TrainingWindow(100);
        public TrainingWindow trainAccWindow = new TrainingWindow(100);
        public TrainingWindow valAccWindow = new TrainingWindow(100);
        public TrainingGraph xlossGraph = new TrainingGraph(200);
        public TrainingGraph valAccGraph = new TrainingGraph(200);

        /// <summary>
        /// The example last shown: its index, input volume, true label and class scores.
        /// newSnapImage is set whenever they are replaced.
        /// </summary>
        public int now_n;
        public Volume now_x;
        public int now_y;
        public float[] now_w; // predictions

        public bool newSnapImage;

        /// <summary>
        /// Lock object handed to the trainer when each worker creates or removes its instance.
        /// </summary>
        private object threadSync = new object();
        /// <summary>
        /// Units taken off the queue whose training has not finished yet.
        /// </summary>
        public int workingCount;
        public Queue<WorkUnit> workQueue = new Queue<WorkUnit>();
        /// <summary>
        /// True while more than n units are queued with a worker to take them, or at least one
        /// worker is busy.
        /// </summary>
        public bool workLived(int n = 0)
        {
            bool on;
            // Locks the queue's SyncRoot, the same object used by workAdd, workDequeue and
            // threadUpdate.
            lock (((System.Collections.ICollection)workQueue).SyncRoot)
            {
                on = (workQueue.Count > n && threads.Length > 0) || workingCount > 0;
            }
            return on;
        }
        public void workAdd(int sn, Sample sm, bool s)
        {
            WorkUnit wu = new WorkUnit();
            wu.n = sn;
            wu.sam = sm;
            wu.snap = s;

            lock (((System.Collections.ICollection)workQueue).SyncRoot)
            {
                workQueue.Enqueue(wu);
            }
        }
        public WorkUnit workDequeue()
        {
            WorkUnit w = null;
            lock (((System.Collections.ICollection)workQueue).SyncRoot)
            {
                w = workQueue.Count > 0 ? workQueue.Dequeue() : null;
                // Counting the unit as busy inside the same lock means workLived never sees a
                // moment when the unit is neither queued nor busy.
                if (w != null) workingCount++;
            }
            return w;
        }

        /// <summary>
        /// n is the image index, sam is the shift and flip applied, and snap says whether
        /// trainImage publishes the result in now_*.
        /// </summary>
        public class WorkUnit
        {
            public int n;
            public Sample sam;
            public bool snap;
        }

        public bool threadLived;
        public Thread[] threads;
        public Volume[] samInputs;
        public Volume[] samOutputs;

        /// <summary>
        /// Integer in [a, b), because NextDouble is below 1. For example, with a = -2 and b = 3, a
        /// draw of 0.99 gives floor(2.95) = 2.
        /// </summary>
        public static int randi(Random rnd, int a, int b)
        {
            return (int)Math.Floor(rnd.NextDouble() * (b - a) + a);
        }
        public static bool randb(Random rnd)
        {
            return rnd.NextDouble() >= 0.5;
        }

        /// <summary>
        /// Random augmentation: a shift of -2 to 2 on each axis plus an optional horizontal flip.
        /// origin has zero shift and no flip.
        /// </summary>
        public class Sample
        {
            public int dx, dy;
            public bool flip;

            public Sample() { }
            public Sample(Random rnd)
            {
                dx = randi(rnd, -2, 3);
                dy = randi(rnd, -2, 3);
                flip = randb(rnd);
            }

            public static Sample origin = new Sample();
        }

        /// <summary>
        /// Padding 2 with a 5-wide filter keeps each conv's size, and each pool halves it: 32
        /// becomes 16, then 8, then 4. The softmax therefore sees 4 * 4 * 20 = 320 values.
        /// </summary>
        public static void MakeTrainer(Net net, Trainer trn)
        {
            var layer_defs = new List<LayerDef>
            {
                new LayerDef { type = "input", out_sx = 32, out_sy = 32, out_depth = 3 },
                new LayerDef { type = "conv", sx = 5, filters = 16, stride = 1, pad = 2, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "conv", sx = 5, filters = 20, stride = 1, pad = 2, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "conv", sx = 5, filters = 20, stride = 1, pad = 2, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "softmax", num_classes = 10 }
            };

            TrainerOpt trainer_def = new TrainerOpt
            {
                learning_rate = 0.01,
                momentum = 0.9,
                batch_size = 4,
                l2_decay = 0.0001
            };

            net.makeLayers(layer_defs.ToArray());
            trn.InitOpt(net, trainer_def, false);
        }
        public void ResetTrainer()
        {
            // Old workers stop before the trainer they train with is replaced.
            threadClose();
            step_num = 0;
            step_count = 0;
            // Clears the windows and graphs before the new net starts producing values.
            ResetWindow();

            net = new Net();
            trainer = new CudaTrainerIN();
            MakeTrainer(net, trainer);

            // Five workers, each of which calls makeInst on the trainer that was just built.
            threadStart(5);

            // One hundred empty slots, so the first RunTrainCuda fills them through ReadySamples.
            samInputs = new Volume[100];
            samOutputs = new Volume[100];

        }
        public void ResetWindow()
        {
            xLossWindow.reset();
            wLossWindow.reset();
            trainAccWindow.reset();
            valAccWindow.reset();
            xlossGraph.reset(0, 1);
            valAccGraph.reset(0, 1);
        }
        /// <summary>
        /// Requires at least 1000 pixels of batch 0 and a built trainer. Labels are not checked.
        /// </summary>
        public bool IsReady()
        {
            if (imageReader.data_img[0] == null || imageReader.data_img[0].Length < 1000 || trainer == null)
            {
                return false;
            }
            return true;
        }
        public void ReadVolume(int n, out Volume x, out int y, Sample sam)
        {
            // Splits a global index into batch and position. For example, 1500 becomes batch 1,
            // image 500, whose pixels start at 1024 * 500 = 512000.
            int id = n / 1000;
            n %= 1000;

            int dx = sam.dx;
            int dy = sam.dy;
            bool flip = sam.flip;

            int w = 32;
            x = new Volume(w, w, 3, 0.00);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    for (int k = 0; k < w; k++)
                    {
                        int xtarget = k;
                        // Mirrors the column, so k = 0 goes to 31.
                        if (flip) { xtarget = w - k - 1; }
                        // Positions pushed outside the 32x32 grid are dropped. For example,
                        // unflipped k = 31 with dy = 2 would reach 33 and is skipped.
                        if (xtarget + dy >= 0 && xtarget + dy < w && j + dx >= 0 && j + dx < w)
                        {
                            var c = imageReader.data_img[id][w * w * n + j * w + k];
                            double d = IMath.Select(i, new byte[] { c.R, c.G, c.B });
                            // Maps 0..255 to -0.5..0.5.
                            x.set(xtarget + dy, j + dx, i, d / 255.0 - 0.5);
                        }
                    }
                }
            }
            y = imageReader.data_lab[id][n];
        }

        public void trainImage(int n, TrainInst proc, Sample sam, bool newsnap = false)
        {
            ReadVolume(n, out var x, out var y, sam);
            var xLabel = Volume.label(10, y);

            // Runs concurrently on worker threads: this worker reads its own result from the local,
            // since another worker may replace the shared stats meanwhile.
            var stats = this.stats = trainer.trainGp(x, xLabel, proc);
            double loss = stats.cost_loss;
            double wLoss = stats.l2_decay_loss;

            // 1 when the top-scoring class matches the label, and 0 otherwise.
            double result = stats.lastVol.GetPrediction() == y ? 1 : 0;

            trainAccWindow.add(result);
            xLossWindow.add(loss);
            wLossWindow.add(wLoss);
            // The graph receives the window average rather than the raw loss, which smooths the
            // curve.
            xlossGraph.add(xLossWindow.average);

            if (newsnap)
            {
                this.now_n = n;
                this.now_x = x;
                this.now_y = y;
                this.now_w = stats.lastVol.GetPredictionsF();
                this.newSnapImage = true;
            }
        }

        /// <summary>
        /// Forward pass through the shared net with no weight update. The result goes to the
        /// validation window and snapshot fields, and true is returned on a correct prediction.
        /// </summary>
        public bool testImage(int n, Sample sam)
        {
            ReadVolume(n, out var x, out var y, sam);

            var w_out = net.Forward(x);
            int tp = w_out.GetPrediction();
            double result = tp == y ? 1 : 0;

            valAccWindow.add(result);
            valAccGraph.add(valAccWindow.average);

            this.now_n = n;
            this.now_x = x;
            this.now_y = y;
            this.now_w = w_out.GetPredictionsF();
            this.newSnapImage = true;

            return tp == y;
        }

        public void threadStart(int n)
        {
            // Stops any workers already running before the thread array is replaced.
            threadClose();
            threadLived = true;
            threads = new Thread[n];
            for (int i = 0; i < n; i++)
            {
                threads[i] = new Thread(threadUpdate);
                threads[i].Start();
            }
        }
        public void threadClose()
        {
            threadLived = false;
            if (threads != null)
            {
                for (int i = 0; i < threads.Length; i++)
                {
                    while (threads[i] != null && !threads[i].Join(100));
                    threads[i] = null;
                }
            }
        }

        public void threadUpdate()
        {
            // Each worker trains through its own instance. Creating and removing it is serialized
            // through threadSync.
            var procInst = trainer.makeInst(threadSync);
            while (threadLived)
            {
                var work = workDequeue();
                if (work != null)
                {
                    trainImage(work.n, procInst, work.sam, work.snap);
                    // Counters are updated and the unit is released under the queue lock, so
                    // workLived sees the unit as busy until its effects are counted.
                    lock (((System.Collections.ICollection)workQueue).SyncRoot)
                    {
                        step_num++;
                        step_count++;
                        workingCount--;
                    }
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            // Runs once threadLived turns false. Units still queued at that point stay in the
            // queue.
            trainer.removeInst(procInst, threadSync);
        }
        public void AddWorkUnit(int n, Sample sm, bool s)
        {
            workAdd(n, sm, s);
        }

        /// <summary>
        /// Meant to be called repeatedly. onlyTest runs a validation example instead of queueing
        /// training work.
        /// </summary>
        public void RunTrain(Random rnd, bool onlyTest)
        {
            if (onlyTest)
            {
                int n = randi(rnd, 0, 1000 * imageReader.count);
                Sample sm = new Sample(rnd);
                testImage(n, sm);
            }
            else
            {
                // Adds at most one unit per call, and only while fewer units are waiting than
                // there are workers.
                if (workQueue.Count < threads.Length)
                {
                    int n = randi(rnd, 0, 1000 * imageReader.count);
                    Sample sm = new Sample(rnd);

                    // After 100 finished worker steps, validates the same index and augmentation
                    // that is about to be queued.
                    if (step_count >= 100)
                    {
                        step_count = 0;
                        testImage(n, sm);
                    }
                    AddWorkUnit(n, sm, false);
                }
            }
        }
        /// <summary>
        /// Fills every slot with a randomly drawn, augmented example and its 10-class label.
        /// </summary>
        public void ReadySamples(Random rnd)
        {
            int n_in = samInputs.Length;
            for (int i = 0; i < n_in; i++)
            {
                int n = randi(rnd, 0, 1000 * imageReader.count);
                Sample sm = new Sample(rnd);
                Volume x;
                int y;
                ReadVolume(n, out x, out y, sm);
                samInputs[i] = x;
                samOutputs[i] = Volume.label(10, y);
            }
        }
        public void RunTrainCuda(Random rnd, bool onlyTest)
        {
            if (onlyTest)
            {
                int n = randi(rnd, 0, 1000 * imageReader.count);
                Sample sm = new Sample(rnd);
                testImage(n, sm);
            }
            else
            {
                var trnr = trainer;

                // A null first slot marks the batch as used, so a fresh set is drawn.
                if (samInputs[0] == null)
                {
                    ReadySamples(rnd);
                }

                int batch = 100;
                // Reads the loss values for a batch of 100 before this call's training runs.
                trnr.GetLoss(out double lvalue, out double rvalue, out double nvalue, batch);
                trnr.CopyToHostFilters();
                trnr.SetSamples(samInputs, samOutputs);
                trnr.TrainSamples(samInputs.Length, batch, 1);
                samInputs[0] = null;

                // A zero loss value is not recorded, so those calls leave the windows, graph and
                // step_num unchanged.
                if (lvalue != 0)
                {
                    // nvalue is divided by the batch of 100 before it enters the accuracy window.
                    trainAccWindow.add(nvalue / batch);
                    xLossWindow.add(lvalue);
                    wLossWindow.add(rvalue);
                    xlossGraph.add(lvalue);
                    step_num += batch;
                }

                int n0 = randi(rnd, 0, 1000 * imageReader.count);
                Sample sm0 = new Sample(rnd);

                testImage(n0, sm0);
            }
        }

        /// <summary>
        /// Queues one unaugmented example whose result is published as the snapshot.
        /// </summary>
        public void OnTrain(int n)
        {
            AddWorkUnit(n, Sample.origin, true);
        }

        /// <summary>
        /// Focuses training on image tn. The method does nothing while work is pending; otherwise a
        /// pool thread runs up to 10 rounds. Each round queues tn with random augmentation plus 9
        /// random images from batch 0, then waits until all of them finish. It then tests tn
        /// unaugmented and stops as soon as the prediction is correct.
        /// </summary>
        public void OnTrainSmart(int tn)
        {
            if (workLived()) { return; }

            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                // Seeded from step_num, so the same count repeats the same draws. The increment
                // gives the next call a different seed.
                var r = new Random(step_num);
                step_num++;
                for (int j = 0; j < 10; j++)
                {
                    AddWorkUnit(tn, new Sample(r), false);
                    for (int i = 1; i < 10; i++)
                    {
                        int n = randi(r, 0, 1000);
                        AddWorkUnit(n, new Sample(r), false);
                    }
                    // Polls every 100 ms until the queue is empty and no worker is busy.
                    while (workLived())
                    {
                        Thread.Sleep(100);
                    }
                    bool pass = testImage(tn, Sample.origin);
                    if (pass) { break; }
                }
            });
        }

        public void OnTest(int n)
        {
            testImage(n, Sample.origin);
        }

        /// <summary>
        /// Compares the current net's JSON with a net stored in a JSON file. It returns the
        /// differences Compare wrote into sb, or "OK" when it reports none.
        /// </summary>
        public string OnCompare()
        {
            JSONNode jn0 = net.toJSON();
            JsonIO.LoadJSON(@"C:\Users\alberel\Downloads\step_net.json", out var jn1);

            StringBuilder sb = new StringBuilder();
            if (jn0.Compare(jn1, sb) != 0)
            {
                return sb.ToString();
            }
            return "OK";
        }


        /// <summary>
        /// The timings come from the last stats set by trainImage. The other lines are window
        /// averages and the example count.
        /// </summary>
        public string GetInfo()
        {
            string nl = Environment.NewLine + Environment.NewLine;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Forward time per example: {0:0.00000000} ms", stats.fwd_time);
            sb.Append(nl);
            sb.AppendFormat("Backprop time per example: {0:0.00000000} ms", stats.bwd_time);
            sb.Append(nl);
            sb.AppendFormat("Classification loss: {0:0.00000000}", xLossWindow.average);
            sb.Append(nl);
            sb.AppendFormat("L2 Weight decay loss: {0:0.00000000}", wLossWindow.average);
            sb.Append(nl);
            sb.AppendFormat("Training accuracy: {0:0.00000000}", trainAccWindow.average);
            sb.Append(nl);
            sb.AppendFormat("Validation accuracy: {0:0.00000000}", valAccWindow.average);
            sb.Append(nl);
            sb.AppendFormat("Examples seen: {0}", step_num);
            sb.Append(nl);

            return sb.ToString();
        }
        /// <summary>
        /// Extends the trainer's JSON with a "builder" object holding the example count and window
        /// averages, plus both graphs under their own keys.
        /// </summary>
        public SimpleJSON.JSONNode toJSON()
        {
            var json = trainer.toJSON();
            json.Add("builder", new JSONClass());
            json["builder"].Add("age", step_num);
            json["builder"].Add("trainAccWindow", trainAccWindow.average);
            json["builder"].Add("xLossWindow", xLossWindow.average);
            json["builder"].Add("wLossWindow", wLossWindow.average);
            json["builder"].Add("valAccWindow", valAccWindow.average);
            json.Add("xlossGraph", new JSONClass());
            json["xlossGraph"] = xlossGraph.toJSON();
            json.Add("valAccGraph", new JSONClass());
            json["valAccGraph"] = valAccGraph.toJSON();

            return json;
        }


        /// <summary>
        /// Restores only each window's average, not its stored values. Missing keys leave the
        /// current state unchanged.
        /// </summary>
        public void fromJSON(SimpleJSON.JSONNode json)
        {
            trainer.fromJSON(json);
            if (json.ContainsKey("builder"))
            {
                step_num = json["builder"]["age"].AsInt;
                trainAccWindow.ave = json["builder"]["trainAccWindow"].AsDouble;
                xLossWindow.ave = json["builder"]["xLossWindow"].AsDouble;
                wLossWindow.ave = json["builder"]["wLossWindow"].AsDouble;
                valAccWindow.ave = json["builder"]["valAccWindow"].AsDouble;
            }
            if (json.ContainsKey("xlossGraph"))
            {
                xlossGraph.fromJSON(json["xlossGraph"]);
            }
            if (json.ContainsKey("valAccGraph"))
            {
                valAccGraph.fromJSON(json["valAccGraph"]);
            }
        }

    }
}

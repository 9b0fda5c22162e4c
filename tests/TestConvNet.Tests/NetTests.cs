/*
 * Exercises the host trainer end to end. It covers the worker threads that train and test from a
 * queue and fill the loss and accuracy windows and graphs, and single-image test, train and smart
 * train with the snapshot each leaves. It also covers JSON save and load of net, settings and
 * progress, and reading a PNG into a volume. The rest checks batching, the two-inst trainGp path,
 * and Backward through a pool check and numeric gradients. Tests that start workers close them in
 * finally blocks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using Neon.Filter;
using Neon.NeuroNet;
using SimpleJSON;
using Xunit;

namespace TestConvNet.Tests
{
    public class NetTests
    {
        /// <summary>
        /// Polls every 20 ms until done returns true, and fails the test with "timed out" once the
        /// limit passes. The asynchronous train and smart train calls need it.
        /// </summary>
        static void WaitFor(Func<bool> done, int seconds = 120)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Every value is drawn from [-0.5, 0.5) by the caller's seeded Random, so a run is
        /// repeatable.
        /// </summary>
        public static Volume RandomVolume(Random rnd, int sx, int sy, int depth)
        {
            var v = new Volume(sx, sy, depth, 0);
            for (int i = 0; i < v.w.Length; i++) { v.w[i] = rnd.NextDouble() - 0.5; }
            return v;
        }

        /// <summary>
        /// Flattens all parameter values in Params order, so two nets of one layout can be compared
        /// value by value.
        /// </summary>
        static double[] Weights(Net net)
        {
            return net.Params().SelectMany(p => p.v.w).ToArray();
        }

        [Fact]
        public void CpuWorkersTrainAndTheLossFalls()
        {
            var t = TestData.Loaded();
            // Flat colour images want a smaller rate than the default, as a user would set it.
            t.trainer.LearningRate = 0.002;
            var rnd = new Random(1);
            try
            {
                // RunTrain is called in a loop until the workers report 100 steps; the 1 ms sleep
                // gives them time to run between calls.
                while (t.step_num < 100) { t.RunTrain(rnd, false); Thread.Sleep(1); }
                double early = t.xLossWindow.average;
                while (t.step_num < 600) { t.RunTrain(rnd, false); Thread.Sleep(1); }
                // Over 500 more steps the windowed loss must drop below half; the message shows
                // both values when it does not.
                Assert.True(t.xLossWindow.average < early / 2, early + " -> " + t.xLossWindow.average);
                Assert.Equal(10, t.stats.lastVol.w.Length);
                Assert.True(t.stats.cost_loss > 0 && t.stats.l2_decay_loss > 0 && t.stats.fwd_time > 0);
                // The workers also test, so at least one validation point must exist.
                Assert.True(t.valAccGraph.p > 0);
            }
            finally { t.threadClose(); }
        }

        [Fact]
        public void TestTrainAndSmartTrainLeaveTheirSnapshots()
        {
            var t = TestData.Loaded();
            try
            {
                // OnTest fills the snapshot before it returns, since the asserts follow at once,
                // while OnTrain below needs WaitFor.
                t.OnTest(5);
                Assert.True(t.newSnapImage);
                Assert.Equal(5, t.now_n);
                Assert.Equal(TestData.Label(5), t.now_y);
                Assert.Equal(10, t.now_w.Length);

                // Cleared so the wait below sees OnTrain's own snapshot and not OnTest's.
                t.newSnapImage = false;
                t.OnTrain(7);
                WaitFor(() => t.newSnapImage);
                Assert.Equal(7, t.now_n);
                Assert.Equal(TestData.Label(7), t.now_y);

                // Each round trains ten images and tests the target, a point on the validation
                // graph; it stops once that is right.
                int tests = t.valAccGraph.p;
                t.OnTrainSmart(3);
                Func<bool> right = () => t.now_w.ToList().IndexOf(t.now_w.Max()) == TestData.Label(3);
                Func<int> rounds = () => t.valAccGraph.p - tests;
                // Waits until image 3 is predicted right or ten rounds have passed, whichever
                // comes first.
                WaitFor(() => t.now_n == 3 && (right() || rounds() == 10));
                // The pause lets a round that was still running show up, so the asserts check that
                // smart train stopped and went no further than ten rounds.
                Thread.Sleep(500);
                Assert.Equal(3, t.now_n);
                Assert.True(right() ? rounds() <= 10 : rounds() == 10);
            }
            finally { t.threadClose(); }

            // A unit a worker has taken keeps the work alive after the queue empties.
            t.workAdd(1, TestConvNet.Sample.origin, false);
            t.workDequeue();
            Assert.True(t.workLived());

            // With no workers, a queued unit is never taken, so it must not keep Pause waiting.
            t.workingCount = 0;
            t.threadStart(0);
            t.OnTrain(2);
            Assert.False(t.workLived());
        }

        [Fact]
        public void SaveAndLoadKeepTheNetSettingsAndProgress()
        {
            var t = TestData.Loaded();
            t.threadClose();
            // trainImage needs an inst from makeInst. The eight trained images and one test put
            // values into the loss windows and graphs for the round trip to carry.
            var inst = t.trainer.makeInst(new object());
            for (int n = 0; n < 8; n++) { t.trainImage(n, inst, TestConvNet.Sample.origin); }
            t.testImage(3, TestConvNet.Sample.origin);
            // Odd values, so the loaded ones can only have come from the save.
            t.step_num = 1234;
            t.trainer.LearningRate = 0.005;
            t.trainer.BatchSize = 3;

            var u = new TestConvNet();
            u.ResetTrainer();
            u.threadClose();
            // Goes through a string, as a saved file would.
            u.fromJSON(JSONNode.Parse(t.toJSON().ToString()));

            // After the load the trainer must train the loaded net, not the one ResetTrainer made.
            Assert.Same(u.net, u.trainer.net);
            t.ReadVolume(9, out var x, out _, TestConvNet.Sample.origin);
            // Equal outputs on one image show the weights came through.
            Assert.Equal(t.net.Forward(x).w, u.net.Forward(x).w);
            Assert.Equal(0.005, u.trainer.LearningRate);
            Assert.Equal(3, u.trainer.BatchSize);
            Assert.Equal(t.trainer.Momentum, u.trainer.Momentum);
            Assert.Equal(t.trainer.L2Decay, u.trainer.L2Decay);
            Assert.Equal(1234, u.step_num);
            Assert.Equal(t.xLossWindow.average, u.xLossWindow.average);
            Assert.Equal(t.valAccWindow.average, u.valAccWindow.average);
            Assert.Equal(t.xlossGraph.v.Take(t.xlossGraph.p), u.xlossGraph.v.Take(u.xlossGraph.p));
            Assert.Equal(t.valAccGraph.p, u.valAccGraph.p);
        }

        [Fact]
        public void SnapshotWithKeyedWeightsLoadsAndKeepsTheSettings()
        {
            var t = new TestConvNet();
            t.ResetTrainer();
            t.threadClose();
            double rate = t.trainer.LearningRate;
            // Weights here are objects keyed by index rather than arrays, and the snapshot holds
            // no trainer settings.
            t.fromJSON(JSONNode.Parse(@"{""layers"":[
                {""layer_type"":""input"",""out_sx"":1,""out_sy"":1,""out_depth"":2},
                {""layer_type"":""fc"",""num_inputs"":2,""out_sx"":1,""out_sy"":1,""out_depth"":2,
                 ""filters"":[{""sx"":1,""sy"":1,""depth"":2,""w"":{""0"":1,""1"":0}},{""sx"":1,""sy"":1,""depth"":2,""w"":{""0"":0,""1"":2}}],
                 ""biases"":{""sx"":1,""sy"":1,""depth"":2,""w"":{""0"":0.5,""1"":0}}},
                {""layer_type"":""softmax"",""num_inputs"":2,""out_sx"":1,""out_sy"":1,""out_depth"":2}]}"));
            var x = new Volume(1, 1, 2, 0);
            x.w[0] = 3;
            x.w[1] = 1;
            // Scores 3.5 and 2: softmax gives 1 / (1 + e^-1.5) to the first.
            Assert.Equal(1 / (1 + Math.Exp(-1.5)), t.net.Forward(x).w[0], 12);
            Assert.Same(t.net, t.trainer.net);
            // With no settings in the snapshot, the learning rate stays what ResetTrainer set.
            Assert.Equal(rate, t.trainer.LearningRate);
        }

        [Fact]
        public void ImageTestOfAPngGivesTheNetsPrediction()
        {
            var t = TestData.Loaded();
            t.threadClose();
            var bmp = new Bitmap(32, 32);
            for (int p = 0; p < 1024; p++) { bmp.SetPixel(p % 32, p / 32, TestData.Pixel(3, p)); }
            // Image 3's pixels are written as a PNG into the data folder and read back through
            // TestImage.
            string file = System.IO.Path.Combine(CIFAR10Reader.saveFolder, "img.png");
            bmp.Save(file);

            Assert.True(TestImage.GetBitmap(file, out var read));
            var vol = TestImage.ReadVolume(read);
            t.ReadVolume(3, out var x, out _, TestConvNet.Sample.origin);
            Assert.Equal(x.w, vol.w);
            // MakeNet for a volume of the net's own input size gives a net with the same outputs.
            Assert.Equal(t.net.Forward(x).w, TestImage.MakeNet(vol, t.net).Forward(vol).w);

            // A larger image is scaled to the net's input, so all the trained weights apply.
            new Bitmap(bmp, 64, 64).Save(file);
            Assert.True(TestImage.GetBitmap(file, out read));
            vol = TestImage.ReadVolume(read);
            Assert.Equal(t.net.Forward(vol).w, TestImage.MakeNet(vol, t.net).Forward(vol).w);
        }

        [Fact]
        public void TrainerRules()
        {
            var rnd = new Random(2);
            var xs = Enumerable.Range(0, 4).Select(i => RandomVolume(rnd, 32, 32, 3)).ToArray();
            var ys = Enumerable.Range(0, 4).Select(i => Volume.label(10, i * 3)).ToArray();

            // batch_size 2: the weights move on every second call only.
            var net = new Net();
            var trainer = new Trainer();
            TestConvNet.MakeTrainer(net, trainer);
            // The first and third calls must leave the weights as they were; only the second,
            // which completes a batch, moves them.
            trainer.BatchSize = 2;
            var w0 = Weights(net);
            trainer.train(xs[0], ys[0]);
            Assert.Equal(w0, Weights(net));
            trainer.train(xs[1], ys[1]);
            var w2 = Weights(net);
            Assert.NotEqual(w0, w2);
            trainer.train(xs[2], ys[2]);
            Assert.Equal(w2, Weights(net));

            // Two workers' trainGp give the weights that train gives on the same samples.
            var a = new Net();
            var ta = new Trainer();
            TestConvNet.MakeTrainer(a, ta);
            var b = new Net();
            var tb = new Trainer();
            TestConvNet.MakeTrainer(b, tb);
            // b starts from a's weights, so any gap after training comes from the two paths and
            // not from the start.
            b.Copy(a);
            var sync = new object();
            // Two insts share one sync object, as two workers would, and the samples alternate
            // between them.
            var insts = new[] { tb.makeInst(sync), tb.makeInst(sync) };
            for (int i = 0; i < 4; i++)
            {
                ta.train(xs[i], ys[i]);
                tb.trainGp(xs[i], ys[i], insts[i % 2]);
            }
            Assert.NotEqual(w0, Weights(a));
            var wa = Weights(a);
            var wb = Weights(b);
            // Compared to 12 digits, since both sides are sums of doubles reached by different
            // paths.
            for (int i = 0; i < wa.Length; i++) { Assert.Equal(wa[i], wb[i], 12); }
        }

        [Fact]
        public void PoolBackwardSendsTheGradientToTheSwitchOnly()
        {
            // A 2 x 2 pool with stride 2 on a 4 x 4 x 1 input gives four outputs, one per block.
            var pool = new PoolLayer(new InputLayer(4, 4, 1), 2, 2, 0);
            var V = new Volume(4, 4, 1, 0);
            // Each dw starts at 9, so the zeros expected below show that backward clears the input
            // gradient rather than adding to it.
            for (int i = 0; i < 16; i++) { V.w[i] = (i * 7) % 16; V.dw[i] = 9; }
            var A = pool.forward(V);
            // Rows 0 7 14 5 / 12 3 10 1 / 8 15 6 13 / 4 11 2 9: each 2 x 2 block's max.
            Assert.Equal(new double[] { 12, 14, 15, 13 }, A.w);
            for (int i = 0; i < 4; i++) { A.dw[i] = i + 1; }
            // Output gradients 1 to 4 must land only at each block's max, the position forward
            // picked.
            pool.backward();
            var expect = new double[16];
            expect[4] = 1; // 12 at (0, 1)
            expect[2] = 2; // 14 at (2, 0)
            expect[9] = 3; // 15 at (1, 2)
            expect[11] = 4; // 13 at (3, 2)
            Assert.Equal(expect, V.dw);
        }

        [Fact]
        public void BackwardMatchesNumericGradients()
        {
            var rnd = new Random(3);
            var net = new Net();
            net.makeLayers(new[]
            {
                new LayerDef { type = "input", out_sx = 5, out_sy = 5, out_depth = 2 },
                new LayerDef { type = "conv", sx = 3, filters = 2, stride = 1, pad = 1, activation = "relu" },
                new LayerDef { type = "pool", sx = 2, stride = 2 },
                new LayerDef { type = "softmax", num_classes = 3 }
            });
            var x = RandomVolume(rnd, 5, 5, 2);
            net.Forward(x);
            // Backward(1) gives the gradient of -log of the class-1 probability, the loss the
            // lambda recomputes.
            net.Backward(1);
            Func<double> loss = () => -Math.Log(net.Forward(x).w[1]);
            // Central differences with a step of 1e-5 on every third value of each parameter; each
            // value is put back before the next.
            foreach (var p in net.Params())
            {
                for (int i = 0; i < p.v.w.Length; i += 3)
                {
                    double w = p.v.w[i];
                    p.v.w[i] = w + 1e-5;
                    double up = loss();
                    p.v.w[i] = w - 1e-5;
                    double down = loss();
                    p.v.w[i] = w;
                    // (up - down) / 2e-5 must match the gradient from Backward to 6 digits.
                    Assert.Equal((up - down) / 2e-5, p.v.dw[i], 6);
                }
            }
        }
    }
}

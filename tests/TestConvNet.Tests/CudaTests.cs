/*
 * Checks the device trainer against the host side. Each test starts from loaded data with the
 * worker threads closed and the device set up. It then runs RunTrainCuda, the TestCudaTrainer
 * check or TrainSamples, and compares the losses, hit counts and weights they report. RunTrainCuda
 * records a run's results on the call after it, so the tests count calls to see which run's
 * numbers land in the windows and graphs.
 */
using System;
using System.Linq;
using Neon.NeuroNet;
using Neon.Util;
using Xunit;

namespace TestConvNet.Tests
{
    public class CudaTests
    {
        /// <summary>
        /// Closes the worker threads before InitDevice, so no worker trains the net alongside the
        /// device during a test.
        /// </summary>
        static TestConvNet Started()
        {
            var t = TestData.Loaded();
            t.threadClose();
            t.trainer.InitDevice();
            return t;
        }

        [Fact]
        public void CudaTrainingFillsTheWindowsFromTheLastRun()
        {
            var t = Started();
            var rnd = new Random(4);
            // The first call leaves step_num at 0: its run of 100 is counted and recorded by the
            // next call.
            t.RunTrainCuda(rnd, false);
            Assert.Equal(0, t.step_num);
            t.trainer.GetLoss(out double loss, out double l2, out double n, 100);
            Assert.True(loss > 0 && l2 > 0 && n >= 0 && n <= 100);

            t.RunTrainCuda(rnd, false);
            Assert.Equal(100, t.step_num);
            Assert.Equal(loss, t.xLossWindow.average);
            Assert.Equal(l2, t.wLossWindow.average);
            // n is the hit count of the 100 samples, so the accuracy window holds it as a
            // fraction.
            Assert.Equal(n / 100, t.trainAccWindow.average);
        }

        [Fact]
        public void CudaRunsAndTheGpuCheckEachReportTheirOwnBatch()
        {
            var t = Started();
            var rnd = new Random(7);
            // The Test button's run of 4, then two Cuda runs of 100.
            TestCudaTrainer.Test(t);
            TestCudaTrainer.ProcessTest();
            t.trainer.GetLoss(out double loss4, out _, out _, 100);
            t.RunTrainCuda(rnd, false);
            t.trainer.GetLoss(out double loss100, out _, out _, 100);
            t.RunTrainCuda(rnd, false);
            Assert.Equal(loss100, t.xlossGraph.v[t.xlossGraph.p - 1]);
            // The first RunTrainCuda records the loss left by the check's run of 4, and the second
            // records the first run of 100's loss. So the window averages those two.
            Assert.Equal((loss4 + loss100) / 2, t.xLossWindow.average, 12);

            // A run of 4 after runs of 100 leaves no values of theirs in its loss and hits.
            t.trainer.CopyToHostFilters();
            TestCudaTrainer.Test(t);
            var cpu = Enumerable.Range(0, 4).Select(i => TestCudaTrainer.trainer.train(t.samInputs[i], t.samOutputs[i])).ToArray();
            int hits = Enumerable.Range(0, 4).Count(i => cpu[i].lastVol.GetPrediction() == t.samOutputs[i].GetPrediction());
            t.trainer.SetSamples(t.samInputs, t.samOutputs);
            // A run of 4 on the same samples: its loss must be the per-sample mean of the host
            // trainer's four costs, with nothing mixed in from the earlier runs of 100.
            t.trainer.TrainSamples(100, 4, 1);
            t.trainer.GetLoss(out double loss, out _, out double n, 100);
            Assert.Equal(cpu.Average(c => c.cost_loss), loss, 9);
            Assert.Equal(hits, n);
        }

        [Fact]
        public void GpuCheckAgreesWithTheCpuTrainer()
        {
            var t = Started();
            TestCudaTrainer.Test(t);
            TestCudaTrainer.ProcessTest();
            Assert.True(tester.check_Trainer(TestCudaTrainer.trainer, TestCudaTrainer.cudanet, 1e-9));

            TestCudaTrainer.trainer.train(t.samInputs[4], t.samOutputs[4]);
            // One more host step on sample 4 must make the check fail, so the 1e-9 tolerance is
            // tight enough to see a single update.
            Assert.False(tester.check_Trainer(TestCudaTrainer.trainer, TestCudaTrainer.cudanet, 1e-9));
        }

        [Fact]
        public void ANetOfAnotherLayoutTrainsOnTheDevice()
        {
            var t = Started();
            var other = new Net();
            other.makeLayers(new[]
            {
                new LayerDef { type = "input", out_sx = 32, out_sy = 32, out_depth = 3 },
                new LayerDef { type = "conv", sx = 3, filters = 4, stride = 1, pad = 1, activation = "relu" },
                new LayerDef { type = "pool", sx = 4, stride = 4 },
                new LayerDef { type = "softmax", num_classes = 10 }
            });
            t.trainer.fromJSON(other.toJSON());
            t.trainer.CopyToDeviceFilters();
            t.ReadySamples(new Random(5));
            t.trainer.SetSamples(t.samInputs, t.samOutputs);
            t.trainer.TrainSamples(100, 4, 2);
            t.trainer.CopyToHostFilters();

            // The four defs make six layers, so makeLayers adds layers of its own; the weight
            // counts must still match the net the layout came from.
            Assert.Equal(6, t.net.layers.Count);
            var before = other.Params().SelectMany(p => p.v.w);
            var after = t.net.Params().SelectMany(p => p.v.w);
            Assert.Equal(before.Count(), after.Count());
            Assert.NotEqual(before, after);
        }
    }
}

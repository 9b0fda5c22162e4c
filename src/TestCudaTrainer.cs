/*
 * Checks the CUDA trainer against a CPU trainer. Test builds a CPU net with the same layers,
 * copies the CUDA net's weights into it, and prepares 100 shared samples. ProcessTest then trains
 * both on those samples and compares the results with tester.check_Trainer at a tolerance of
 * 1e-09. Test must run before ProcessTest.
 */
using System;

using Neon.Util;
using Neon.NeuroNet;


namespace TestConvNet
{
    public class TestCudaTrainer
    {

        public static TestConvNet testnet;
        public static CudaTrainer cudanet;

        public static Net net = new Net();
        public static Trainer trainer = new Trainer();

        public static void Test(TestConvNet cvnet)
        {
            testnet = cvnet;
            cudanet = cvnet.trainer;

            TestConvNet.MakeTrainer(net, trainer);

            net.Copy(cudanet.net);

            Random rnd = new Random();
            cvnet.ReadySamples(rnd);
        }
        public static void ProcessTest()
        {
            // The trainer's batch size, so the CPU side applies one update just as the GPU does.
            int size = trainer.BatchSize;
            for (int i = 0; i < size; i++)
            {
                trainer.train(testnet.samInputs[i], testnet.samOutputs[i]);
            }

            cudanet.SetSamples(testnet.samInputs, testnet.samOutputs);
            cudanet.TrainSamples(testnet.samInputs.Length, size, 1);

            // Brings device data back to host memory so the comparison sees the GPU's results.
            cudanet.CopyToHostFilters();
            cudanet.CopyToHostVolume();
            cudanet.CopyToHostGradient();
            cudanet.CopyToHostSwitch();

            tester.check_Trainer(trainer, cudanet, 1e-09);
        }
    }
}

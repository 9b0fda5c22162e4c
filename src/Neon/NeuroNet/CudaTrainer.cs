using System;
using System.Collections.Generic;
using CudaStub;
using ManagedCuda.VectorTypes;
using Neon.Cuda.Maths;
using Neon.Filter;

namespace Neon.NeuroNet
{
    /// <summary>
    /// Trains the net on the GPU: the weights, their momentum, the samples and one net per sample
    /// of a batch live on the device; the host net gets the weights back on request.
    /// </summary>
    public class CudaTrainer : Trainer
    {
        // Whether launches and copies go on a stream, and whether InitDevice uploads the weights.
        protected bool mUseStream;
        protected bool mUploadFilters;
        public dim3 dimBlock = new dim3(256, 1, 1);

        CudaDevice mDevice;
        CudaStream mStream;
        // The host layers that the device buffers were made for.
        List<Layer> mLayers;
        // The device's net: its weights are the device buffers dW.
        Net mNet;
        List<(Volume v, double l2)> mParams;
        double[][] dW, dGsum;
        // One net a sample of the batch, over the device weights with gradients of its own.
        Net[] mSlots = new Net[0];
        List<(Volume v, double l2)>[] mSlotParams;
        double[] dX, dY, dLoss, dHit, dL2;
        Volume mShape;
        int mPos, mBatch;

        public CudaTrainer(bool useStream, bool uploadFilters)
        {
            mUseStream = useStream;
            mUploadFilters = uploadFilters;
        }

        public virtual void InitDevice()
        {
            mDevice = new CudaDevice();
            mStream = mUseStream ? new CudaStream() : null;
            alloc();
            if (mUploadFilters) { CopyToDeviceFilters(); }
        }

        void alloc()
        {
            mLayers = net.layers;
            mNet = net.Share();
            mParams = mNet.Params();
            dW = new double[mParams.Count][];
            dGsum = new double[mParams.Count][];
            for (int i = 0; i < mParams.Count; i++)
            {
                dW[i] = mDevice.Alloc(mParams[i].v.w.Length);
                dGsum[i] = mDevice.Alloc(mParams[i].v.w.Length);
                mParams[i].v.w = dW[i];
            }
            dL2 = mDevice.Alloc(mParams.Count);
            mSlots = new Net[0];
            dLoss = null;
        }

        void launch(int n, Action<int> kernel)
        {
            var grid = new dim3((int)((n + dimBlock.x - 1) / dimBlock.x), 1, 1);
            mDevice.Launch(grid, dimBlock, kernel, mStream);
        }
        void sync()
        {
            if (mStream != null) { mStream.Synchronize(); }
        }

        /// <summary>
        /// The host net's weights to the device, reallocating first when its layout changed.
        /// </summary>
        public void CopyToDeviceFilters()
        {
            if (net.layers != mLayers) { alloc(); }
            var ps = net.Params();
            for (int i = 0; i < ps.Count; i++) { mDevice.CopyToDevice(dW[i], ps[i].v.w, mStream); }
            sync();
        }
        public void CopyToHostFilters()
        {
            var ps = net.Params();
            for (int i = 0; i < ps.Count; i++) { mDevice.CopyToHost(ps[i].v.w, dW[i], mStream); }
            sync();
        }

        public void SetSamples(Volume[] inputs, Volume[] labels)
        {
            mShape = inputs[0];
            int n = mShape.w.Length;
            var hX = new double[inputs.Length * n];
            var hY = new double[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                Array.Copy(inputs[i].w, 0, hX, i * n, n);
                hY[i] = labels[i].GetPrediction();
            }
            if (dX == null || dX.Length != hX.Length) { dX = mDevice.Alloc(hX.Length); }
            if (dY == null || dY.Length != hY.Length) { dY = mDevice.Alloc(hY.Length); }
            mDevice.CopyToDevice(dX, hX, mStream);
            mDevice.CopyToDevice(dY, hY, mStream);
            mPos = 0;
        }

        /// <summary>
        /// steps updates, each over batch samples taken in order from the count uploaded.
        /// </summary>
        public void TrainSamples(int count, int batch, int steps)
        {
            if (mSlots.Length < batch)
            {
                mSlots = new Net[batch];
                mSlotParams = new List<(Volume v, double l2)>[batch];
                for (int b = 0; b < batch; b++)
                {
                    mSlots[b] = mNet.Share();
                    mSlotParams[b] = mSlots[b].Params();
                }
                dLoss = mDevice.Alloc(batch);
                dHit = mDevice.Alloc(batch);
            }
            var slots = mSlots;
            var slotParams = mSlotParams;
            for (int s = 0; s < steps; s++)
            {
                int start = mPos;
                launch(batch, t => CudaKernels.TrainSample(t, batch, slots, dX, dY, mShape, start, count, dLoss, dHit));
                launch(mParams.Count, t => CudaKernels.SquareSum(t, mParams, dL2));
                for (int i = 0; i < mParams.Count; i++)
                {
                    int pi = i;
                    launch(mParams[i].v.w.Length, t => CudaKernels.Update(t, pi, mParams[pi].v, mParams[pi].l2, dGsum[pi], slotParams, batch, this, opt.l2_decay));
                }
                mPos = (start + batch) % count;
            }
            mBatch = batch;
            sync();
        }

        /// <summary>
        /// From the last TrainSamples: the mean loss over its batch, the L2 decay loss and the
        /// number of its samples classified right; zeros before any run.
        /// </summary>
        public void GetLoss(out double loss, out double l2, out double n, int batch)
        {
            loss = l2 = n = 0;
            if (dLoss == null) { return; }
            var hLoss = new double[dLoss.Length];
            var hHit = new double[dHit.Length];
            var hL2 = new double[dL2.Length];
            mDevice.CopyToHost(hLoss, dLoss, mStream);
            mDevice.CopyToHost(hHit, dHit, mStream);
            mDevice.CopyToHost(hL2, dL2, mStream);
            sync();
            for (int b = 0; b < mBatch; b++)
            {
                loss += hLoss[b];
                n += hHit[b];
            }
            loss /= mBatch;
            foreach (double s in hL2) { l2 += opt.l2_decay * s / 2; }
        }

        /// <summary>
        /// The activations of the last sample trained into the host net's layers.
        /// </summary>
        public void CopyToHostVolume()
        {
            var dev = mSlots[mBatch - 1].layers;
            for (int i = 0; i < dev.Count; i++)
            {
                var v = new Volume(dev[i].out_act.sx, dev[i].out_act.sy, dev[i].out_act.depth, 0);
                mDevice.CopyToHost(v.w, dev[i].out_act.w, mStream);
                net.layers[i].out_act = v;
                net.layers[i].in_act = i > 0 ? net.layers[i - 1].out_act : v;
            }
            sync();
        }
        public void CopyToHostGradient()
        {
            var dev = mSlots[mBatch - 1].layers;
            for (int i = 0; i < dev.Count; i++)
            {
                mDevice.CopyToHost(net.layers[i].out_act.dw, dev[i].out_act.dw, mStream);
            }
            sync();
        }
        public void CopyToHostSwitch()
        {
            var dev = mSlots[mBatch - 1].layers;
            for (int i = 0; i < dev.Count; i++)
            {
                if (dev[i] is PoolLayer p)
                {
                    var h = (PoolLayer)net.layers[i];
                    h.switchx = (int[])p.switchx.Clone();
                    h.switchy = (int[])p.switchy.Clone();
                }
            }
        }
    }
}

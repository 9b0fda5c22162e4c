/*
 * Sets up a CudaTrainer variant: both base constructor flags are true, mUseStream is off, and
 * device setup ends with a 640-thread one-dimensional CUDA block.
 */
using System.Drawing.Imaging;

using Neon.Filter;
using Neon.Maths;
using Neon.Util;
using Neon.IO;
using Neon.Cuda.Maths;
using Neon.NeuroNet;

namespace TestConvNet
{
    public class CudaTrainerIN : CudaTrainer
    {
        public CudaTrainerIN() : base(true, true)
        {
            mUseStream = false;
        }
        public override void InitDevice()
        {
            base.InitDevice();
            dimBlock = new ManagedCuda.VectorTypes.dim3(640, 1, 1);
        }
    }

}

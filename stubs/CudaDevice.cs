// Stand-in for the GPU and its CUDA driver, which these machines lack: device buffers are arrays
// in host memory, a launch runs the kernel body once for every thread of its grid on the CPU,
// and a stream keeps its work and runs it in launch order when synchronized.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ManagedCuda.VectorTypes;

namespace CudaStub
{
    public class CudaStream
    {
        private Queue<Action> work = new Queue<Action>();

        public void Enqueue(Action a)
        {
            work.Enqueue(a);
        }
        public void Synchronize()
        {
            while (work.Count > 0) { work.Dequeue()(); }
        }
    }

    public class CudaDevice
    {
        public double[] Alloc(int n)
        {
            return new double[n];
        }

        public void CopyToDevice(double[] dst, double[] src, CudaStream stream)
        {
            Run(() => Array.Copy(src, dst, src.Length), stream);
        }
        public void CopyToHost(double[] dst, double[] src, CudaStream stream)
        {
            Run(() => Array.Copy(src, dst, dst.Length), stream);
        }

        /// <summary>
        /// Runs kernel(thread index) for each thread of grid * block; the kernel checks its bounds.
        /// </summary>
        public void Launch(dim3 grid, dim3 block, Action<int> kernel, CudaStream stream)
        {
            long n = (long)grid.x * grid.y * grid.z * block.x * block.y * block.z;
            Run(() => Parallel.For(0, (int)n, kernel), stream);
        }

        private static void Run(Action a, CudaStream stream)
        {
            if (stream != null) { stream.Enqueue(a); }
            else { a(); }
        }
    }
}

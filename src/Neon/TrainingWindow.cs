namespace Neon
{
    public class TrainingWindow
    {
        private double[] v;
        private int n;    // values held, up to v.Length
        private int next; // slot the next value overwrites
        public double ave;

        public TrainingWindow(int size)
        {
            v = new double[size];
        }

        public double average { get { return ave; } }

        public void add(double x)
        {
            // Workers add concurrently, so n and next must move together.
            lock (v)
            {
                v[next] = x;
                next = (next + 1) % v.Length;
                if (n < v.Length) { n++; }
                // Summed afresh each time, so no rounding drift builds up over a long run.
                double sum = 0;
                for (int i = 0; i < n; i++) { sum += v[i]; }
                ave = sum / n;
            }
        }

        public void reset()
        {
            lock (v)
            {
                n = 0;
                next = 0;
                ave = 0;
            }
        }
    }
}

/*
 * Keeps a fixed number of averaged points over an unbounded stream of values, for plotting a
 * training curve. add folds each value into the point being filled. When the array is full, it
 * halves the array by averaging pairs and doubles how many values each point takes. minv and maxv
 * track the range, starting from what reset gives. Every method that touches this state holds the
 * lock, and toJSON and fromJSON carry the half-filled point too, so a reloaded graph goes on where
 * it stopped.
 */
using System;

using SimpleJSON;

namespace Neon
{
    public class TrainingGraph
    {
        public int size;
        // Each point averages pack2 / 2 values, so the full width stands for size * pack2 / 2.
        public int pack2;
        public int p;
        public double[] v;
        public double minv, maxv;

        // The point being filled: sum and count of its values so far.
        private double sum;
        private int n;
        private object sync = new object();

        /// <summary>
        /// The starting range 0..1 always stays inside minv..maxv, since add only widens it.
        /// </summary>
        public TrainingGraph(int size)
        {
            this.size = size;
            v = new double[size];
            reset(0, 1);
        }

        public void reset(double min, double max)
        {
            lock (sync)
            {
                // A pack2 of 2 means one value per point. The old points stay in v, but setting p
                // to 0 hides them from add and toJSON.
                pack2 = 2;
                p = 0;
                sum = 0;
                n = 0;
                minv = min;
                maxv = max;
            }
        }

        public void add(double x)
        {
            lock (sync)
            {
                minv = Math.Min(minv, x);
                maxv = Math.Max(maxv, x);
                // Example with size 4: the first four values fill v. The fifth halves v to two
                // points, sets pack2 to 4, and waits in sum until a sixth value completes point 2.
                if (p == size)
                {
                    // Full: neighbouring points are averaged in pairs, each now covering twice as
                    // many values.
                    for (int i = 0; i < size / 2; i++) { v[i] = (v[2 * i] + v[2 * i + 1]) / 2; }
                    p = size / 2;
                    pack2 *= 2;
                }
                sum += x;
                n++;
                if (n == pack2 / 2)
                {
                    v[p++] = sum / n;
                    sum = 0;
                    n = 0;
                }
            }
        }

        public JSONNode toJSON()
        {
            var json = new JSONClass();
            lock (sync)
            {
                json.Add("size", size);
                json.Add("pack2", pack2);
                json.Add("minv", minv);
                json.Add("maxv", maxv);
                json.Add("sum", sum);
                json.Add("n", n);
                var arr = new JSONArray();
                // Only the p filled points are written, and fromJSON takes p back from the array's
                // length.
                for (int i = 0; i < p; i++) { arr.Add(v[i]); }
                json.Add("v", arr);
            }
            return json;
        }

        public void fromJSON(JSONNode json)
        {
            lock (sync)
            {
                size = json["size"].AsInt;
                pack2 = json["pack2"].AsInt;
                minv = json["minv"].AsDouble;
                maxv = json["maxv"].AsDouble;
                sum = json["sum"].AsDouble;
                n = json["n"].AsInt;
                var arr = json["v"];
                // sum and n are restored above, so the next add completes the point that was being
                // filled when the graph was saved.
                v = new double[size];
                p = arr.Count;
                for (int i = 0; i < p; i++) { v[i] = arr[i].AsDouble; }
            }
        }
    }
}

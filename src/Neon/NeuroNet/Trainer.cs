using System.Collections.Generic;
using System.Diagnostics;
using SimpleJSON;

namespace Neon.NeuroNet
{
    public class TrainerOpt
    {
        public double learning_rate;
        public double momentum;
        public int batch_size;
        public double l2_decay;
    }

    /// <summary>
    /// A struct, so that it reads as zeros before the first training step.
    /// </summary>
    public struct TrainLoss
    {
        public double fwd_time;
        public double bwd_time;
        public double cost_loss;
        public double l2_decay_loss;
        public Volume lastVol;
    }

    /// <summary>
    /// One worker's share of a trainer: its own activations and gradients over the net's weights.
    /// </summary>
    public class TrainInst
    {
        public Net net;
        public object sync;
    }

    /// <summary>
    /// Stochastic gradient descent with momentum and L2 weight decay, one step every batch_size
    /// examples.
    /// </summary>
    public class Trainer
    {
        public Net net;
        protected TrainerOpt opt;
        // Examples trained since the start, and the last step of each weight (the momentum).
        protected int k;
        protected List<double[]> gsum;

        public double LearningRate { get { return opt.learning_rate; } set { opt.learning_rate = value; } }
        public double Momentum { get { return opt.momentum; } set { opt.momentum = value; } }
        public int BatchSize { get { return opt.batch_size; } set { opt.batch_size = value; } }
        public double L2Decay { get { return opt.l2_decay; } set { opt.l2_decay = value; } }

        /// <summary>
        /// keepMomentum false starts the momentum afresh, as a new net needs.
        /// </summary>
        public void InitOpt(Net net, TrainerOpt opt, bool keepMomentum)
        {
            this.net = net;
            this.opt = opt;
            if (!keepMomentum)
            {
                k = 0;
                gsum = null;
            }
        }

        public TrainLoss train(Volume x, Volume y)
        {
            var loss = pass(net, x, y);
            loss.l2_decay_loss = step();
            return loss;
        }

        public TrainInst makeInst(object sync)
        {
            lock (sync)
            {
                return new TrainInst { net = net.Share(), sync = sync };
            }
        }
        public void removeInst(TrainInst inst, object sync)
        {
            lock (sync)
            {
                inst.net = null;
            }
        }

        /// <summary>
        /// train on the worker's own instance: its gradients are added to the net's and the step
        /// taken under the lock, so that several workers train one net.
        /// </summary>
        public TrainLoss trainGp(Volume x, Volume y, TrainInst inst)
        {
            var loss = pass(inst.net, x, y);
            lock (inst.sync)
            {
                var src = inst.net.Params();
                var dst = net.Params();
                for (int i = 0; i < dst.Count; i++)
                {
                    double[] s = src[i].v.dw, d = dst[i].v.dw;
                    for (int j = 0; j < d.Length; j++)
                    {
                        d[j] += s[j];
                        s[j] = 0;
                    }
                }
                loss.l2_decay_loss = step();
            }
            return loss;
        }

        static TrainLoss pass(Net n, Volume x, Volume y)
        {
            var sw = Stopwatch.StartNew();
            var loss = new TrainLoss();
            loss.lastVol = n.Forward(x);
            loss.fwd_time = sw.Elapsed.TotalMilliseconds;
            sw.Restart();
            loss.cost_loss = n.Backward(y.GetPrediction());
            loss.bwd_time = sw.Elapsed.TotalMilliseconds;
            return loss;
        }

        /// <summary>
        /// Counts one example and, after every batch_size of them, updates the weights from the
        /// gradients summed in the net. Returns the L2 decay loss of the weights.
        /// </summary>
        double step()
        {
            var ps = net.Params();
            double l2loss = 0;
            foreach (var p in ps)
            {
                foreach (double w in p.v.w) { l2loss += opt.l2_decay * p.l2 * w * w / 2; }
            }
            k++;
            if (k % opt.batch_size != 0) { return l2loss; }

            if (gsum == null) { gsum = ps.ConvertAll(p => new double[p.v.w.Length]); }
            for (int i = 0; i < ps.Count; i++)
            {
                update(ps[i].v.w, ps[i].v.dw, gsum[i], 0, ps[i].v.w.Length, opt.l2_decay * ps[i].l2, opt.batch_size);
            }
            return l2loss;
        }

        /// <summary>
        /// The update of weights from to to-1; shared with the GPU kernel, which runs it per weight.
        /// </summary>
        public void update(double[] w, double[] dw, double[] gs, int from, int to, double l2_decay, int batch)
        {
            for (int j = from; j < to; j++)
            {
                double g = (l2_decay * w[j] + dw[j]) / batch;
                double dx = opt.momentum * gs[j] - opt.learning_rate * g;
                gs[j] = dx;
                w[j] += dx;
                dw[j] = 0;
            }
        }

        public JSONNode toJSON()
        {
            var json = net.toJSON();
            json.Add("learning_rate", opt.learning_rate);
            json.Add("momentum", opt.momentum);
            json.Add("batch_size", opt.batch_size);
            json.Add("l2_decay", opt.l2_decay);
            return json;
        }

        /// <summary>
        /// Loads into the existing net, starts the momentum afresh, and keeps a setting that the
        /// file lacks.
        /// </summary>
        public void fromJSON(JSONNode json)
        {
            net.fromJSON(json);
            InitOpt(net, opt, false);
            if (json.ContainsKey("learning_rate")) { opt.learning_rate = json["learning_rate"].AsDouble; }
            if (json.ContainsKey("momentum")) { opt.momentum = json["momentum"].AsDouble; }
            if (json.ContainsKey("batch_size")) { opt.batch_size = json["batch_size"].AsInt; }
            if (json.ContainsKey("l2_decay")) { opt.l2_decay = json["l2_decay"].AsDouble; }
        }
    }
}

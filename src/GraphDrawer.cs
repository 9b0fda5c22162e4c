/*
 * Draws a training curve into a WinForms panel. DrawAxis lays down a labelled grid and the two
 * axes, and DrawGraph calls it before joining the graph's recorded values with a blue polyline.
 * Both methods map values into the same plot rectangle: the panel minus centGW on the left, centGH
 * at the bottom and outGap elsewhere. That shared mapping keeps the curve aligned with the grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Neon;
using Neon.IO;
using Neon.Util;

namespace TestConvNet
{
    /// <summary>
    /// This is the training graph drawer
    /// </summary>
    public class GraphDrawer
    {
        public static Pen dPen0 = new Pen(Color.Black, 1);
        public static Pen dPen1 = new Pen(Color.FromArgb(200, 250, 250), 1);
        public static Pen dPen2 = new Pen(Color.FromArgb(250, 200, 250), 1);
        public static Pen dPenB = new Pen(Color.Blue, 1);
        public static Font dFont = new Font("Courier New", 6);
        public static SolidBrush dBrush = new SolidBrush(Color.Black);
        public static int outGap = 10;
        public static int centGW = 30;
        public static int centGH = 20;

        /// <summary>
        /// o is the plot's bottom-left corner, x is the top end of the vertical axis, and y is the
        /// right end of the horizontal axis.
        /// </summary>
        public static void DrawAxis(Graphics g, Panel p, double start, double end, double min, double max)
        {
            Point o = new Point(centGW, p.Height - centGH);
            Point x = new Point(centGW, outGap);
            Point y = new Point(p.Width - outGap, p.Height - centGH);
            //Line
            int fontHeight = (int)dFont.Size;
            // Ticks are about a quarter of the range apart, snapped by IMath.SnapUnit. The first
            // tick is the first multiple of unit at or above start; for example, start 3 with unit
            // 2 gives ceil(1.5) * 2 = 4.
            double unit = IMath.SnapUnit((end - start) / 4);
            double start2 = Math.Ceiling(start / unit) * unit;
            // Skips the grid when the range is empty or inverted, or when it would need 100 or
            // more ticks. A zero unit makes the ratio infinite, which also skips the loop instead
            // of letting it spin forever.
            if ((end - start) / unit < 100 && end > start)
            {
                for (double v = start2; v <= end; v += unit)
                {
                    double p2 = (v - start) / (end - start);
                    // Maps the value's fraction of the range onto the plot width. The label is
                    // then drawn with its right edge on the tick line.
                    int a = (int)(centGW + (p.Width - centGW - outGap) * p2);
                    g.DrawLine(dPen1, new Point(a, o.Y), new Point(a, x.Y));
                    string s = IType.ToStringUnit(v, 3);
                    SizeF sf = g.MeasureString(s, dFont);
                    g.DrawString(s, dFont, dBrush, new Point(a - (int)sf.Width, p.Height - fontHeight * 2));
                }
            }


            double unit2 = IMath.SnapUnit((max - min) / 4);
            double start3 = Math.Ceiling(min / unit2) * unit2;
            if ((max - min) / unit2 < 100 && max > min)
            {
                for (double v = start3; v <= max; v += unit2)
                {
                    double p2 = (v - min) / (max - min);
                    // Inverted because screen y grows downward: max lands at outGap and min at the
                    // bottom margin.
                    int b = (int)(outGap + (p.Height - centGH - outGap) * (1 - p2));
                    g.DrawLine(dPen2, new Point(o.X, b), new Point(y.X, b));
                    string s = IType.ToStringReal(v, 3);
                    g.DrawString(s, dFont, dBrush, new Point(2, b - fontHeight / 2));
                }
            }


            g.DrawLine(dPen0, o, x);
            g.DrawLine(dPen0, o, y);
        }

        public static void DrawGraph(Graphics g, Panel p, TrainingGraph graph)
        {
            // The horizontal labels span 0 to size * pack2 / 2, while point i is placed at
            // fraction i / size of the width. Only the first graph.p values are drawn.
            DrawAxis(g, p, 0, graph.size * graph.pack2 / 2, graph.minv, graph.maxv);
            Point prev = new Point(0, 0);
            for (int i = 0; i < graph.p; i++)
            {
                double x = i;
                double y = graph.v[i];
                double p1 = x / graph.size;
                double p2 = (y - graph.minv) / (graph.maxv - graph.minv);
                int a = (int)(centGW + (p.Width - centGW -outGap) * p1);
                int b = (int)(outGap + (p.Height - centGH - outGap) * (1 - p2));
                Point pt = new Point(a, b);
                if (i != 0)
                {
                    g.DrawLine(dPenB, prev, pt);
                }
                prev = pt;
            }
        }
    }
}

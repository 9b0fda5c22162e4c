using System;
using System.Drawing;

namespace NeonForm
{
    /// <summary>
    /// One shown image: its bitmap, its number and label, and the net's predictions for it.
    /// </summary>
    public class ImageSet
    {
        public int num;
        // Empty until set, so a paint before the first record draws nothing instead of throwing.
        public Bitmap bmp = new Bitmap(1, 1);
        public int label = -1;
        public float[] predicts = new float[0];
        // Indices of predicts from largest to smallest value, for DrawPredict.
        public int[] order = new int[0];

        public void SetPrediction(float[] p)
        {
            predicts = p;
            order = new int[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                order[i] = i;
            }
            Array.Sort(order, (a, b) => p[b].CompareTo(p[a]));
        }
    }
}

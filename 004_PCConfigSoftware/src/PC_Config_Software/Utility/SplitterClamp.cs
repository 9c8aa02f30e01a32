using System;

namespace PC_Config_Software.Utility
{
    /// <summary>
    /// Keeps a splitter between two fractions of a width read when needed, and converts between
    /// the saved fraction and pixels.
    /// </summary>
    public class SplitterClamp
    {
        private readonly double min;
        private readonly double max;
        private readonly Func<int> width;

        public SplitterClamp(double min, double max, Func<int> width)
        {
            this.min = min;
            this.max = max;
            this.width = width;
        }

        public double ClampPercent(double percent) => Math.Max(min, Math.Min(max, percent));

        public int ToWidth(double percent) => (int)(ClampPercent(percent) * width());

        public double ToPercent(int distance) => width() > 0 ? ClampPercent((double)distance / width()) : min;

        public int Clamp(int distance) => ToWidth(ToPercent(distance));
    }
}

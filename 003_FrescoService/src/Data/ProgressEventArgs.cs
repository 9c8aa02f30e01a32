/*
 * Carries a progress reading for an event as a current count and a total, and turns them into a
 * whole percentage through Progress. The constructors take unsigned, signed or single percentage
 * values. Signed inputs below zero are raised to zero before being stored as ulong.
 */
using System;

namespace FrescoService.Data
{
    public class ProgressEventArgs : EventArgs
    {
        private readonly ulong _current;
        private readonly ulong _total;

        public ProgressEventArgs(ulong current, ulong total)
        {
            this._current = current;
            this._total = total;
        }

        public ProgressEventArgs(long current, long total)
        {
            if (current < 0)
            {
                current = 0;
            }

            if (total < 0)
            {
                total = 0;
            }

            this._current = (ulong) current;
            this._total = (ulong) total;
        }

        public ProgressEventArgs(int current, int total)
        {
            if (current < 0)
            {
                current = 0;
            }

            if (total < 0)
            {
                total = 0;
            }

            this._current = (ulong) current;
            this._total = (ulong) total;
        }

        public ProgressEventArgs(uint current, uint total)
        {
            this._current = current;
            this._total = total;
        }

        /// <summary>
        /// A single value is read as a percentage out of 100. So 250 still reports 100, because of
        /// the cap in Progress.
        /// </summary>
        public ProgressEventArgs(uint progress)
        {
            this._current = progress;
            this._total = 100;
        }

        public int Progress
        {
            get
            {
                // A count at or beyond the total is capped at 100, so overshoot never reports more
                // than 100.
                if (this._current >= this._total)
                {
                    return 100;
                }

                if (_total > 0)
                {
                    // The ratio is truncated toward zero. For example, current 1 and total 3 gives
                    // 100 * 0.333 = 33.
                    return (int) (100D * ((float) this._current / (float) this._total));
                }

                return 0;
            }
        }
    }
}

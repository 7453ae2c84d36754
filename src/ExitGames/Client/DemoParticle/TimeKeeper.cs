/*
 * Decides when a periodic action is due. ShouldExecute turns true once more than Interval
 * milliseconds of Environment.TickCount have passed since construction or the last Reset, or after
 * it is set to true; Reset clears that flag and restarts the clock.
 */
using System;

namespace ExitGames.Client.DemoParticle
{
    public class TimeKeeper
    {
        private bool shouldExecute;
        private int lastExecutionTime = Environment.TickCount;

        public TimeKeeper(int interval)
        {
            this.IsEnabled = true;
            this.Interval = interval;
        }

        public int Interval { get; set; }

        public bool IsEnabled { get; set; }

        public bool ShouldExecute
        {
            get
            {
                // The check is strictly greater: with Interval 100 and Reset at tick 1000, it is
                // false at 1100 and true at 1101. A disabled keeper always reads false.
                return (this.IsEnabled && (this.shouldExecute || (Environment.TickCount - this.lastExecutionTime) > this.Interval));
            }
            set
            {
                this.shouldExecute = value;
            }
        }

        public void Reset()
        {
            this.shouldExecute = false;
            this.lastExecutionTime = Environment.TickCount;
        }
    }
}

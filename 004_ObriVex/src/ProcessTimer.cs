/*
 * A System.Timers.Timer that can also carry a TimerProcessResult, read and written through
 * TProcessResult.
 */
using System.Timers;

namespace ObriVex
{
    public class ProcessTimer:System.Timers.Timer
    {
      
        private TimerProcessResult tpResult;
        public TimerProcessResult TProcessResult
        {
            get { return tpResult; }
            set { tpResult = value; }
        }
    }
}

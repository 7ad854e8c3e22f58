/*
 * A System.Timers.Timer that also holds a SetLoadingFormReference callback, which callers set and
 * read through the SetLoadingForm property.
 */
using System.Timers;

namespace ObriVex
{
    public class LoadingTimer: Timer
    {
        //設定LoadingForm result回傳到外部用的
        private SetLoadingFormReference tpResult;

        public SetLoadingFormReference SetLoadingForm
        {
            get { return tpResult; }
            set 
            {
                tpResult = value;
            }
        }
    }
}

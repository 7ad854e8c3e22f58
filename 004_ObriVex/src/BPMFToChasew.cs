/*
 * Holds a nested value type that pairs two string keys, which are always set together through its
 * constructor.
 */
using System.Windows.Forms;

namespace ObriVex
{
    class BPMFToChasew
    {
        public struct BPMFToChasewInfo
        {
            public string ChasewKey;
            public string BPMFKey;
            public BPMFToChasewInfo(string chasew, string bpmf)
            {
                ChasewKey = chasew;
                BPMFKey = bpmf;
            }
        }
    }
}

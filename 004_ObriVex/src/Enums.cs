/*
 * Declares delegate signatures for passing status text, message-box requests, a boolean timer
 * result and a LoadingForm reference.
 */
using System.Windows.Forms;

namespace ObriVex
{
   public delegate void  SetText(string message);

   public delegate void Message(string message, MessageBoxButtons btn, MessageBoxIcon icon);

   public delegate void TimerProcessResult(bool result);

   public delegate void SetLoadingFormReference(LoadingForm result);
}

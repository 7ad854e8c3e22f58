/*
 * Shows a small top-most window with a looping progress bar while other code works, and closes it
 * on request. Loading the form starts the timer. Each tick advances the bar and checks the flag
 * set by SetCloseFlag, so the form closes on the first tick after the flag is set.
 */
using System;
using System.Windows.Forms;

using ObriVex.Library;


namespace ObriVex
{
    /// <summary>
    /// 讀取中對話方塊
    /// </summary>
    public partial class LoadingForm : Form
    {
        #region Properties

        /// <summary>
        /// ProcessTimer 實體
        /// </summary>
        ProcessTimer tProcess = new ProcessTimer();
        
        /// <summary>
        /// 是否立刻關閉
        /// </summary>
        private bool m_isWaitClose;
        #endregion

        public LoadingForm()
        {
            InitializeComponent();
        }
        public LoadingForm(bool force)
        {
            InitializeComponent();
        }
        public void SetCloseFlag()
        {
            m_isWaitClose = true;
        }

        private void LoadingForm_Load(object sender, EventArgs e)
        {
            tProgress.Start();
        }

        /// <summary>
        /// The value wraps to 0 after it reaches Maximum. With the default Maximum of 100, a value
        /// of 100 gives 100 + 1 &gt; 100 and resets to 0.
        /// </summary>
        private void tProgress_Tick(object sender, EventArgs e)
        {
            // 進度條增加
            if (progBarStatus.Value + 1 > progBarStatus.Maximum)
            {
                progBarStatus.Value = 0;
            }
            else
            {
                progBarStatus.Value += 1;
            }
            if (m_isWaitClose)
            {
                Close();
            }

        }
    }
}

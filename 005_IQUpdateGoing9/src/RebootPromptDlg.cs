using System.Windows.Forms;

namespace IQUpdateGoing9
{
    /// <summary>
    /// Asks whether to restart now so that the update takes effect; answers Yes or No.
    /// </summary>
    public partial class RebootPromptDlg : Form
    {
        public RebootPromptDlg()
        {
            InitializeComponent();
        }
    }
}

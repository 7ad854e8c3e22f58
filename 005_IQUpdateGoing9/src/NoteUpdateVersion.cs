using System.Windows.Forms;

namespace IQUpdateGoing9
{
    /// <summary>
    /// Tells the user that a new version can be had by the online update.
    /// </summary>
    public partial class NoteUpdateVersion : Form
    {
        public NoteUpdateVersion()
        {
            InitializeComponent();
        }
    }
}

using System;
using System.Windows.Forms;

namespace IQUpdateGoing9
{
    static class Program
    {
        /// <summary>/silent: no message boxes, and the window shows only when the server has news.</summary>
        public static bool m_IsSilentMode = false;

        /// <summary>/note: only tell whether a new version is out.</summary>
        public static bool m_IsNoteUpdateOnly = false;

        [STAThread]
        static void Main(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.Equals("/silent", StringComparison.OrdinalIgnoreCase))
                    m_IsSilentMode = true;
                else if (arg.Equals("/note", StringComparison.OrdinalIgnoreCase))
                    m_IsNoteUpdateOnly = true;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}

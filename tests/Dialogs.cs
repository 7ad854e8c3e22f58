using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Going9.Tests
{
    /// <summary>
    /// Answers the dialogs that a call shows, as its user would: a file dialog gets the next file
    /// name typed in and is accepted, a message box is answered with its cancel button (OK, or No).
    /// Mono's dialogs are forms in Application.OpenForms, so a timer on the same thread reaches them.
    /// </summary>
    public class Dialogs
    {
        public readonly List<string> Shown = new List<string>();
        readonly Queue<string> m_files;

        public Dialogs(params string[] files)
        {
            m_files = new Queue<string>(files);
        }

        public T Answer<T>(Func<T> call)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate { AnswerOpenDialog(); };
            timer.Start();
            try
            {
                return call();
            }
            finally
            {
                timer.Dispose();
            }
        }

        public void Answer(Action call)
        {
            Answer(() => { call(); return 0; });
        }

        void AnswerOpenDialog()
        {
            Form dialog = TopDialog();
            if (dialog == null)
                return;
            // The file name box is the plain combo box that does not hold a filter such as "(*.txt)".
            var name = All(dialog).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(*."));
            if (name != null)
            {
                Shown.Add("file: " + dialog.Text);
                if (m_files.Count == 0)
                {
                    ((Button)dialog.CancelButton).PerformClick();
                    return;
                }
                name.Text = m_files.Dequeue();
                ((Button)dialog.AcceptButton).PerformClick();
            }
            else
            {
                Shown.Add(dialog.Text + ": " + TextOf(dialog));
                ((Button)(dialog.CancelButton ?? dialog.AcceptButton)).PerformClick();
            }
        }

        /// <summary>The modal dialog on top, if one is open.</summary>
        public static Form TopDialog()
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        }

        /// <summary>What a dialog says: a Mono message box keeps its text in a field, other dialogs in labels.</summary>
        public static string TextOf(Form dialog)
        {
            var field = dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? (string)field.GetValue(dialog) : string.Join(" ", dialog.Controls.OfType<Label>().Select(l => l.Text));
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }
    }
}

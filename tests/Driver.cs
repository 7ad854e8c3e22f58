using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Going9.Tests
{
    /// <summary>
    /// Starts IQUpdateGoing9.exe's own Main in this process and acts as its user: the first argument
    /// lists in turn what to do on the main window ("update", "close") and how to answer the
    /// restart prompt ("yes", "no"); message boxes and notes are read and accepted. The rest are the
    /// updater's arguments. It prints what it sees. Copied beside the updater, so that the updater
    /// finds its Product.ini.
    /// </summary>
    public static class Driver
    {
        static Queue<string> s_actions;
        static bool s_clicking;

        public static void Main(string[] args)
        {
            s_actions = new Queue<string>(args[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate { Act(); };
            timer.Start();
            Assembly updater = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IQUpdateGoing9.exe"));
            updater.EntryPoint.Invoke(null, new object[] { args.Skip(1).ToArray() });
        }

        static void Act()
        {
            Form dialog = Dialogs.TopDialog();
            if (dialog != null)
            {
                Console.WriteLine("dialog " + dialog.Name + ": " + Dialogs.TextOf(dialog));
                if (dialog.Name == "RebootPromptDlg")
                    ((Button)(s_actions.Dequeue() == "yes" ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
                else
                    ((Button)dialog.AcceptButton).PerformClick();
                return;
            }
            Form main = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "Form1" && f.Visible);
            if (main == null || s_clicking)
                return;
            Console.WriteLine("list: " + string.Join(" | ", ((ListBox)main.Controls.Find("listBox1", true)[0]).Items.Cast<object>()));
            string action = s_actions.Count > 0 ? s_actions.Dequeue() : "close";
            var button = (Button)main.Controls.Find(action == "update" ? "btUpdate" : "btClose", true)[0];
            // Clicked after this tick ends: Mono fires no tick of a timer whose tick is still running.
            s_clicking = true;
            main.BeginInvoke(new Action(() => { button.PerformClick(); s_clicking = false; }));
        }
    }
}

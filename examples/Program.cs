using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CSharpShareCode;
using ObriVex;
using ObriVex.Library;

namespace Example
{
    /// <summary>
    /// Shows what the library parts give their callers.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            var manual = Go9ManualAddIme.PolicyLibrary.instance();
            Console.WriteLine("Go9ManualAddIme: " + manual.getVersion + " " + manual.getVersionTitle);

            var calbeVik = CalbeVik.PolicyLibrary.instance();
            Console.WriteLine("CalbeVik: " + calbeVik.getVersion + " " + calbeVik.getVersionTitle
                + ", register support: " + calbeVik.isSupportRegister);

            // A window's place, kept under HKCU\SOFTWARE\SelreLix\Going9.
            var storage = new RegistryStorage();
            storage.SavePoint("ExampleWindow", 120, 80);
            Console.WriteLine("RegistryStorage: " + storage.LoadPoint("ExampleWindow", () => Point.Empty));

            string source = Path.Combine(Path.GetTempPath(), "going9-example", "source");
            string copy = Path.Combine(Path.GetTempPath(), "going9-example", "copy");
            Directory.CreateDirectory(Path.Combine(source, "UserDict"));
            File.WriteAllText(Path.Combine(source, "UserDict", "phrase.txt"), "ab\thello");
            DirectoryCopy.CopyDirectory(source, copy, true);
            Console.WriteLine("DirectoryCopy: " + File.ReadAllText(Path.Combine(copy, "UserDict", "phrase.txt")));

            // The loading bar runs until its owner says the work is done.
            using (var loading = new LoadingForm())
            {
                // Under Mono the designer's size must be set again (see the README).
                loading.ClientSize = new Size(275, 18);
                var work = new Timer { Interval = 1500 };
                work.Tick += delegate { work.Stop(); loading.SetCloseFlag(); };
                work.Start();
                loading.ShowDialog();
                Console.WriteLine("LoadingForm: closed after the work");
            }
        }
    }
}

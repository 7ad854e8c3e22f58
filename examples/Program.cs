using System;

namespace Example
{
    /// <summary>
    /// Shows what the library parts give their callers.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var manual = Go9ManualAddIme.PolicyLibrary.instance();
            Console.WriteLine("Go9ManualAddIme: " + manual.getVersion + " " + manual.getVersionTitle);

            var calbeVik = CalbeVik.PolicyLibrary.instance();
            Console.WriteLine("CalbeVik: " + calbeVik.getVersion + " " + calbeVik.getVersionTitle
                + ", register support: " + calbeVik.isSupportRegister);
        }
    }
}

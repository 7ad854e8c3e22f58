using System;
using System.Diagnostics;
using System.Globalization;
using Going9Command;
using Microsoft.Win32;

namespace Go9Util
{
    /// <summary>
    /// Going9's shared helpers. The install folder and the keyboard-layout preload checks are
    /// Going9Command's own, so this class hands them on to its Program.
    /// </summary>
    public static class Go9
    {
        public static string GetGoing9InstallDir()
        {
            return Program.GetGoing9InstallDir();
        }

        public static bool CheckIME_Preload()
        {
            return Program.CheckIME_Preload();
        }

        public static void ChangeIME_Preload()
        {
            Program.ChangeIME_Preload();
        }

        /// <summary>
        /// Restarts the machine at once.
        /// </summary>
        public static void RebootNow()
        {
            Process.Start(new ProcessStartInfo("shutdown.exe", "-r -t 0") { UseShellExecute = false });
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long ConvertDateTimeToUnixTimestamp(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }

    /// <summary>
    /// The installed build's registration facts.
    /// </summary>
    public static class RegisterInfo
    {
        public static string GetBuildDate()
        {
            return Program.GetGoing9BuildDate();
        }
    }

    /// <summary>
    /// How often the silent online update may look for news.
    /// </summary>
    public class LiveUpdate
    {
        const string LastCheckValue = "LastLiveUpdateCheck";
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// True when the last check, kept in HKCU\SOFTWARE\VELRATO Technology\Going9, is less than
        /// 7 days old; otherwise records now as the last check and returns false.
        /// </summary>
        public bool HasDoneLiveUpdateCheckPeriod()
        {
            using (RegistryKey going9 = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\VELRATO Technology\Going9"))
            {
                DateTime lastCheck;
                if (DateTime.TryParseExact(going9.GetValue(LastCheckValue, "").ToString(), TimeFormat,
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out lastCheck)
                    && DateTime.Now - lastCheck < TimeSpan.FromDays(7))
                {
                    return true;
                }
                going9.SetValue(LastCheckValue, DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture));
                return false;
            }
        }
    }

    /// <summary>
    /// Going9Command's INI file access under the name the other parts use.
    /// </summary>
    public class IniFileController : Ini.IniFile
    {
        public IniFileController(string INIPath)
            : base(INIPath)
        {
        }
    }
}

using System;
using Going9Command;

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

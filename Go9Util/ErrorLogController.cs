using System;
using System.IO;

namespace Go9Util
{
    /// <summary>
    /// Going9's error log: a hidden file under the user's local application data.
    /// </summary>
    public static class ErrorLogController
    {
        public static readonly string LogFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Going9", ".Going9SysErr.log");

        /// <summary>
        /// Appends the time, the place and the exception. A log that cannot be written is given up
        /// silently, so logging never breaks its caller.
        /// </summary>
        public static void WriteToHiddenSysErrLog(string place, Exception ex)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + place + Environment.NewLine
                    + ex + Environment.NewLine + Environment.NewLine);
                File.SetAttributes(LogFile, File.GetAttributes(LogFile) | FileAttributes.Hidden);
            }
            catch (Exception)
            {
            }
        }
    }
}

using System;

namespace CSharpShareCode
{
    /// <summary>
    /// The error log that the dictionary imports and exports write to; it is Going9's one error
    /// log, kept by Go9Util.
    /// </summary>
    public static class FileLogController
    {
        public static void WriteToErrLog(string place, Exception ex)
        {
            Go9Util.ErrorLogController.WriteToHiddenSysErrLog(place, ex);
        }
    }
}

/*
 * Writes a short summary of one import run, with its counts and failed line numbers, beside the
 * imported file. If that file cannot be written, the error is logged and a warning box is shown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace ObriVex.Library {
    internal class Utility {

        public void WriteToUserImportErrLog(string actionName, string importSource, int successCount, int duplicateCount, int failedCount, string errLineNums) {
            try {
                // The log path drops the source's extension, so "D:\lists\words.txt" gives
                // "D:\lists\words_ImportLog.txt". Append is false, so each run replaces the
                // previous log, and the UTF-8 writer starts the file with a byte order mark.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(Path.ChangeExtension(importSource, null) + "_ImportLog.txt", false, System.Text.Encoding.UTF8)) {
                    file.WriteLine("執行動作:\t" + actionName);
                    file.WriteLine("檔案來源:\t" + importSource);
                    file.WriteLine("日期:\t\t" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                    file.WriteLine("描述:\t\t此次匯入" + successCount + "筆成功、 " + duplicateCount + "筆重複、 " + failedCount + "筆失敗");
                    // errLineNums is written exactly as given, so the caller decides how it is
                    // formatted.
                    file.WriteLine("失敗行數為:\t第 " + errLineNums + "行");
                    file.WriteLine(" ");
                    file.WriteLine(" ");
                }
            }
            catch (Exception ex) {
                CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.WriteToUserImportErrLog", ex);
                MessageBox.Show(actionName + "錯誤記錄檔無法成功寫入到: " + Path.ChangeExtension(importSource, null) + "_ImportLog.txt\n請稍候再試一次，謝謝。", "錯誤",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

    }// Utility Class

}// End namespace

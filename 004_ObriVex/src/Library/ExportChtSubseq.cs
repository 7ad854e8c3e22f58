/*
 * Exports the user dictionary by copying its SQLite database file to a .tbl path the user picks.
 * The method checks that the database file exists, asks for a destination in a save dialog,
 * queries the ChineseSeq table, and copies the file only when the query returns rows. A missing
 * file or an empty table shows a warning, and exceptions are written to the error log.
 */
using System;
using System.IO;
using System.Data.SQLite;
using System.Windows.Forms;
using CSharpShareCode;


namespace ObriVex.Library
{
    /// <summary>
    /// 2014/06/12 版本
    /// 匯出中文記憶快打使用者辭典為 .tbl 檔
    /// </summary>
    class ExportChtSubseq : ExportBase
    {
        /// <summary>
        /// Path of the SQLite database to export. The constructor stores it as given, and only
        /// ExportTextFile reads it.
        /// </summary>
        string m_targetDBPath;

        public ExportChtSubseq(string targetDBPath)
        {
            m_targetDBPath = targetDBPath;
        }


        /// <summary>
        /// 匯出 .tbl 檔到使用者想要備份的位置，並且另存新檔
        /// </summary>
        public override void ExportTextFile()
        {
            string DBPath = m_targetDBPath;


            // FileInfo.Exists returns false rather than throwing when the file is missing, so a
            // bad path reaches the warning in the else branch and no dialog opens.
            FileInfo fInfoBackup = new FileInfo(DBPath);
            if (fInfoBackup.Exists)
            {
                // The connection uses the same path that is later copied, so the row check and the
                // copy act on one file.
                string connectStr = "Data Source=" + DBPath;

                // 呼叫 SaveFileDialog 讓使用者選擇要匯出的檔案的位置
                SaveFileDialog saveDialog = new SaveFileDialog();
                // Set filter for file extension and default file extension 
                saveDialog.Filter = "tbl files (*.tbl)|*.tbl";
                // Set folder where save file dialog box is opened first
                saveDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // The dialog asks before the user picks an existing file, and File.Copy below then
                // overwrites it because its overwrite argument is true.
                saveDialog.OverwritePrompt = true;
                saveDialog.Title = "請選擇準備將中文記憶快打資料匯出到何處";
                saveDialog.FileName = "Going9Backup_ChtSubseq.tbl";

                // Cancelling the dialog ends the method with no message.
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    // Errors from opening, querying or copying are caught below and only logged,
                    // so the user sees no message for them.
                    try
                    {
                        // 準備讀取中文記憶快打資料
                        using (SQLiteConnection conn = new SQLiteConnection(connectStr))
                        {
                            conn.Open();

                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {
                                // The query only tests whether the table has any rows. No column
                                // values are read.
                                cmd.CommandText = "SELECT keystroke, text, ime FROM ChineseSeq";
                                // This using statement wraps the if/else that follows, so the
                                // reader and connection are still open while File.Copy runs.
                                using (SQLiteDataReader sReader =
                                    cmd.ExecuteReader())

                                if (sReader.HasRows)
                                {
                                    // 將中文記憶快打資料匯出為 .tbl 檔
                                    File.Copy(DBPath, saveDialog.FileName, true);
                                    MessageBox.Show(
                                        "中文記憶快打資料已經成功匯出到 " + saveDialog.FileName,
                                        "匯出成功",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk
                                        );
                                }
                                else
                                {
                                    // An empty table means no file is written, even though the
                                    // database file exists.
                                    MessageBox.Show(
                                        "沒有中文記憶快打資料",
                                        "警告",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning
                                        );
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is not rethrown, so the method returns normally after a
                        // failed export.
                        FileLogController.WriteToErrLog("UserDicEditor.匯出中文記憶快打", ex);
                    }
                }
            }
            else
            {
                // Shown when the database path does not exist. Nothing else is done.
                MessageBox.Show(
                    "找不到中文記憶快打資料庫",
                    "警告",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
        }
    }
}

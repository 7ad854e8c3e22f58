/*
 * Exports the acronym data by copying the whole SQLite database file to a .tbl path the user
 * picks. The database path is fixed at construction. ExportTextFile checks that the file exists,
 * asks for a destination, then queries the Acronym table only to test whether it has rows before
 * copying. Failures are logged rather than shown to the user.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.SQLite;

namespace ObriVex.Library
{
    class ExportEngAcro:ExportBase
    {
        /// <summary>
        /// Path of the SQLite database; it is both what gets queried and the source file that is
        /// copied.
        /// </summary>
        private string m_targetDBPath;

        public ExportEngAcro(string targetDBPath) 
        {
            m_targetDBPath = targetDBPath;
        }


        public override void ExportTextFile()
        {
            string originPath = m_targetDBPath;
            // A missing database ends with a warning box, and no save dialog is shown.
            if (File.Exists(originPath))
            {
                string connPath = "Data Source=" + originPath;
                SaveFileDialog saveFilePicker = new SaveFileDialog();

                saveFilePicker.Filter = "tbl files (*.tbl)|*.tbl";
                saveFilePicker.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFilePicker.OverwritePrompt = true;
                saveFilePicker.Title = "請選擇準備將英文記憶快打資料匯出到何處";
                saveFilePicker.FileName = "Going9Backup_EngAcro.tbl";
                // Cancelling the dialog ends the export silently.
                if (saveFilePicker.ShowDialog() == DialogResult.OK)
                {

                    try
                    {

                        using (SQLiteConnection conn = new SQLiteConnection(connPath))
                        {
                            conn.Open();

                            using (SQLiteCommand command = conn.CreateCommand())
                            {
                                command.CommandText = "SELECT seq, word FROM Acronym";
                                // The reader is only tested for rows and its columns are never
                                // read, so an empty Acronym table stops the export.
                                using (SQLiteDataReader rd = command.ExecuteReader())
                                if (rd.HasRows)
                                {
                                    // Copies the entire database file, not just the queried rows;
                                    // true overwrites an existing target, matching the overwrite
                                    // prompt.
                                    File.Copy(originPath, saveFilePicker.FileName, true);
                                    MessageBox.Show("英文記憶快打資料已經成功匯出到 " + saveFilePicker.FileName, "匯出成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    MessageBox.Show("沒有英文記憶快打資料", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return;
                                }

                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception, such as a missing Acronym table or a failed copy, is only
                        // logged, so the user sees no message.
                        CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯出英文記憶快打", ex);
                    }

                }

            }
            else
            {
                MessageBox.Show("找不到英文記憶快打資料庫", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}

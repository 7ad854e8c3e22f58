/*
 * Exports the English subsequence data by copying the whole SQLite database file to a .tbl path
 * the user picks. It does this only after a query confirms that the SubSeq table has at least one
 * row. A missing database or an empty table produces a warning box. Open, query or copy failures
 * go to the error log with no message to the user, and cancelling the dialog does nothing.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.SQLite;

namespace ObriVex.Library {
    internal class ExportEngSubseq : ExportBase {
        string m_targetDBPath;
        public ExportEngSubseq(string targetDBPath) {
            m_targetDBPath = targetDBPath;
        }
        public override void ExportTextFile() {
            string targetDB = m_targetDBPath; //目標資料庫
            if (System.IO.File.Exists(targetDB)) {
                string constr = "Data Source=" + targetDB;

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "tbl files (*.tbl)|*.tbl";
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.Title = "請選擇準備將英文詞庫快打資料匯出到何處";
                saveFileDialog.FileName = "Going9Backup_EngSubseq.tbl";

                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    //檢查資料是否存在
                    try {
                        using (SQLiteConnection dbCon = new SQLiteConnection(constr)) {
                            dbCon.Open();
                            using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                cmd.CommandText = "SELECT seq, word FROM SubSeq";
                                // The reader is used only to test HasRows and no row is read; what
                                // gets copied is the database file itself, not the query result.
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                if (reader.HasRows) {
                                    // The third argument overwrites any existing file at the
                                    // chosen path; OverwritePrompt above has already asked the
                                    // user to confirm that.
                                    System.IO.File.Copy(targetDB, saveFileDialog.FileName, true);
                                    MessageBox.Show("英文詞庫快打資料已經成功匯出到 " + saveFileDialog.FileName, "匯出成功",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else {
                                    MessageBox.Show("沒有英文詞庫快打資料", "警告",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    // Leaves the method with no file written, because the copy
                                    // happens only in the branch with rows.
                                    return;
                                }
                            }
                        }
                    }catch (Exception ex) {
                        // Catches open, query and copy failures, including a target without a
                        // SubSeq table; it only logs them and shows no message.
                        CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯出英文詞庫快打", ex);
                    }
                    
                }
            }else {
                MessageBox.Show("找不到英文詞庫快打資料庫", "警告",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

    }
}

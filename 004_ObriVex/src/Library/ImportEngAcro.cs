/*
 * Imports Acronym rows from a user-chosen .tbl SQLite backup into the target database and reports
 * how many were added. The target's rows and the backup's rows are both read into DataTables
 * before anything is written. If the backup cannot be read, the user is warned and nothing is
 * written. All inserts share one transaction, which is rolled back on any error. A backup row
 * counts as a duplicate and is skipped when its seq and word both equal those of a row already in
 * the target.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.SQLite;

namespace ObriVex.Library {
    internal class ImportEngAcro : ImportBase {
        string m_targetDBPath;
        public ImportEngAcro(string targetDBPath) {
            m_targetDBPath = targetDBPath;
        }
        public override bool ImportTextFile() {
            string targetDB = m_targetDBPath; //目標資料庫
            if (System.IO.File.Exists(targetDB)) {
                string constr = "Data Source=" + targetDB;
                DataTable dt_cmp = new DataTable();
                DataTable dt_imp = new DataTable();
                SQLiteDataAdapter ada;
                int recordNum = 0;
                // This flag is true only when the target table is not empty, and it chooses
                // between the duplicate-checking loop and the plain insert loop.
                bool isSimilar = false;

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "tbl files (*.tbl)|*.tbl";
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                openFileDialog.Title = "請選擇英文記憶快打備份檔";
                openFileDialog.FileName = "Going9Backup_EngAcro.tbl";

                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    try {
                        //取出目標資料庫內的現有資料
                        using (SQLiteConnection dbCon = new SQLiteConnection(constr)) {
                            dbCon.Open();
                            using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                cmd.CommandText = "SELECT seq, word, key, timestamp, freq FROM Acronym";
                                ada = new SQLiteDataAdapter(cmd);
                                // If the target has no Acronym table or lacks one of the five
                                // columns, this throws to the outer catch, which logs the error;
                                // the method then returns false.
                                ada.Fill(dt_cmp);
                                if (dt_cmp.Rows.Count > 0)
                                    isSimilar = true;
                            }
                        }

                        //取出匯入檔資料
                        using (SQLiteConnection dbCon = new SQLiteConnection("Data Source=" + openFileDialog.FileName)) {
                            // Failures here come from the chosen file, which is not SQLite or
                            // lacks the Acronym table or a column, and they trigger the
                            // wrong-backup warning.
                            try {
                                dbCon.Open();
                                using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                    cmd.CommandText = "SELECT seq, word, key, timestamp, freq FROM Acronym";
                                    ada = new SQLiteDataAdapter(cmd);
                                    ada.Fill(dt_imp);
                                    if (dt_cmp.Rows.Count > 0 && dt_imp.Rows.Count > 0)
                                        isSimilar = true;
                                }
                            }catch (Exception ex) {
                                CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯入英文記憶快打", ex);
                                MessageBox.Show("並非原始的英文記憶快打備份檔，請再確認一次", "警告",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }
                        }

                        using (SQLiteConnection dbCon = new SQLiteConnection(constr)) {
                            dbCon.Open();
                            using (SQLiteTransaction trans = dbCon.BeginTransaction()) {
                                using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                    cmd.Transaction = trans;
                                    try {
                                        if (isSimilar) {
                                            foreach (DataRow row_imp in dt_imp.Rows) {
                                                bool isDuplicate = false;
                                                foreach (DataRow row_cmp in dt_cmp.Rows) {
                                                    // Only seq and word are compared, as strings; key,
                                                    // timestamp and freq play no part. For example, a
                                                    // target row (seq "abc", word "about") blocks the
                                                    // backup row ("abc", "about") even when its key
                                                    // differs, but does not block ("abc", "above").
                                                    if (row_imp["seq"].ToString().Equals(row_cmp["seq"].ToString()) 
                                                        && row_imp["word"].ToString().Equals(row_cmp["word"].ToString())) {
                                                        isDuplicate = true;
                                                        break;
                                                    }
                                                }
                                                // Inserted rows are not added to dt_cmp, so a seq
                                                // and word pair repeated within the backup is
                                                // inserted every time it appears.
                                                if (isDuplicate == false) {
                                                    cmd.CommandText = "INSERT INTO Acronym(seq, word, key, timestamp, freq) VALUES (@seq, @word, @key, @timestamp, @freq)";
                                                    cmd.Parameters.AddWithValue("@seq", row_imp["seq"]);
                                                    cmd.Parameters.AddWithValue("@word", row_imp["word"]);
                                                    cmd.Parameters.AddWithValue("@key", row_imp["key"]);
                                                    cmd.Parameters.AddWithValue("@timestamp", row_imp["timestamp"]);
                                                    cmd.Parameters.AddWithValue("@freq", row_imp["freq"]);
                                                    cmd.ExecuteNonQuery();
                                                    recordNum++;
                                                }
                                            }
                                        }
                                        else {
                                            // With no existing rows, the whole backup is copied
                                            // column by column.
                                            foreach (DataRow row in dt_imp.Rows) {
                                                cmd.CommandText = "INSERT INTO Acronym(seq, word, key, timestamp, freq) " +
                                                "VALUES (@seq, @word, @key, @timestamp, @freq)";
                                                cmd.Parameters.AddWithValue("@seq", row["seq"]);
                                                cmd.Parameters.AddWithValue("@word", row["word"]);
                                                cmd.Parameters.AddWithValue("@key", row["key"]);
                                                cmd.Parameters.AddWithValue("@timestamp", row["timestamp"]);
                                                cmd.Parameters.AddWithValue("@freq", row["freq"]);
                                                cmd.ExecuteNonQuery();
                                                recordNum++;
                                            }
                                        }
                                        // Commit makes all inserts visible together; the count is
                                        // shown only after this point, so it matches what was
                                        // stored.
                                        trans.Commit();
                                    }
                                    catch (Exception rb) {
                                        // Rollback discards every insert from this import before
                                        // the exception is rethrown to the outer catch.
                                        trans.Rollback();
                                        throw rb;
                                    }
                                }
                            }
                        }
                        isSimilar = false;
                        MessageBox.Show("匯入完成，新增資料 " + recordNum + "筆", "匯入成功",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return true;
                    }
                    catch (Exception ex) {
                        // This catch only logs, and the method then falls through to return false.
                        CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯入英文記憶快打", ex);
                    }
                }
            }else {
                MessageBox.Show("找不到英文記憶快打資料庫", "警告",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }
    }
}

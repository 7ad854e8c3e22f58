/*
 * Merges the ChineseSeq rows from a user-selected .tbl SQLite backup into the target database. The
 * target's existing rows are loaded first, then the backup's rows. A backup that cannot be opened,
 * or that lacks the table or one of its columns, is rejected with a warning. All inserts run in
 * one transaction, so a failure midway leaves the target unchanged, and the method returns true
 * only after a successful commit. When the target already has rows, any backup row whose text and
 * ime both match an existing row is skipped.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.SQLite;

namespace ObriVex.Library {
    internal class ImportChtSubseq : ImportBase {
        string m_targetDBPath;
        public ImportChtSubseq(string targetDBPath) {
            m_targetDBPath = targetDBPath;
        }
        public override bool ImportTextFile() {
            string targetDB = m_targetDBPath; //目標資料庫
            if (System.IO.File.Exists(targetDB)) {
                string constr = "Data Source=" + targetDB;
                // dt_cmp holds the target's current rows and dt_imp holds the backup's rows; both
                // are read fully into memory before any insert happens.
                DataTable dt_cmp = new DataTable();
                DataTable dt_imp = new DataTable();
                SQLiteDataAdapter ada;
                int recordNum = 0;
                // This flag ends up true exactly when the target table already had rows, and it
                // selects the duplicate-checking branch below.
                bool isSimilar = false;

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "tbl files (*.tbl)|*.tbl";
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                openFileDialog.Title = "請選擇中文記憶快打備份檔";
                openFileDialog.FileName = "Going9Backup_ChtSubseq.tbl";

                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    try {
                        //取出目標資料庫內的現有資料
                        using (SQLiteConnection dbCon = new SQLiteConnection(constr)) {
                            dbCon.Open();
                            using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                cmd.CommandText = "SELECT keystroke, text, inputSubSeq1, inputSubSeq2, ime, timestamp, freq FROM ChineseSeq";
                                ada = new SQLiteDataAdapter(cmd);
                                // If the target has no ChineseSeq table or lacks a listed column,
                                // this throws to the outer catch, which only logs; the method then
                                // returns false.
                                ada.Fill(dt_cmp);
                                if (dt_cmp.Rows.Count > 0)
                                    isSimilar = true;
                            }
                        }

                        //取出匯入檔資料
                        using (SQLiteConnection dbCon = new SQLiteConnection("Data Source=" + openFileDialog.FileName)) {
                            // This inner try separates a bad backup file from other failures so
                            // the user sees a specific warning. A bad file is one that is not
                            // SQLite, or has no ChineseSeq table, or lacks a listed column.
                            try {
                                dbCon.Open();
                                using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                    cmd.CommandText = "SELECT keystroke, text, inputSubSeq1, inputSubSeq2, ime, timestamp, freq FROM ChineseSeq";
                                    ada = new SQLiteDataAdapter(cmd);
                                    ada.Fill(dt_imp);
                                    // This check can set the flag only when dt_cmp already has
                                    // rows, and that case already set it above, so it changes
                                    // nothing.
                                    if (dt_cmp.Rows.Count > 0 && dt_imp.Rows.Count > 0)
                                        isSimilar = true;
                                }
                            }catch (Exception ex) {
                                CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯入中文記憶快打", ex);
                                MessageBox.Show("並非原始的中文記憶快打備份檔，請再確認一次", "警告",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }
                        }

                        using (SQLiteConnection dbCon = new SQLiteConnection(constr)) {
                            dbCon.Open();
                            // Every insert goes through this transaction. The catch below rolls
                            // back and rethrows, so the outer catch logs the error and the method
                            // returns false with no rows added.
                            using (SQLiteTransaction trans = dbCon.BeginTransaction()) {
                                using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                    cmd.Transaction = trans;
                                    try {
                                        if (isSimilar) {
                                            foreach (DataRow row_imp in dt_imp.Rows) {
                                                bool isDuplicate = false;
                                                foreach (DataRow row_cmp in dt_cmp.Rows) {
                                                    // The duplicate test compares the string forms of
                                                    // text and ime against every target row, so each
                                                    // backup row scans the whole target. For example,
                                                    // 1,000 backup rows against 5,000 target rows make
                                                    // up to 5,000,000 comparisons.
                                                    if (row_imp["text"].ToString().Equals(row_cmp["text"].ToString()) 
                                                        && row_imp["ime"].ToString().Equals(row_cmp["ime"].ToString())) {
                                                        isDuplicate = true;
                                                        break;
                                                    }
                                                }
                                                // Inserted rows are not added to dt_cmp, so two
                                                // identical rows inside the backup are both
                                                // inserted.
                                                if (isDuplicate == false) {
                                                    // All seven columns, timestamp and freq included,
                                                    // are copied unchanged from the backup row.
                                                    cmd.CommandText = "INSERT INTO ChineseSeq(keystroke, text, inputSubSeq1, inputSubSeq2, ime, timestamp, freq) VALUES (@keystroke, @text, @inputSubSeq1, @inputSubSeq2, @ime, @timestamp, @freq)";
                                                    cmd.Parameters.AddWithValue("@keystroke", row_imp["keystroke"]);
                                                    cmd.Parameters.AddWithValue("@text", row_imp["text"]);
                                                    cmd.Parameters.AddWithValue("@inputSubSeq1", row_imp["inputSubSeq1"]);
                                                    cmd.Parameters.AddWithValue("@inputSubSeq2", row_imp["inputSubSeq2"]);
                                                    cmd.Parameters.AddWithValue("@ime", row_imp["ime"]);
                                                    cmd.Parameters.AddWithValue("@timestamp", row_imp["timestamp"]);
                                                    cmd.Parameters.AddWithValue("@freq", row_imp["freq"]);
                                                    cmd.ExecuteNonQuery();
                                                    recordNum++;
                                                }
                                            }
                                        }
                                        else {
                                            // An empty target cannot collide with anything, so
                                            // every backup row is inserted without comparison.
                                            foreach (DataRow row in dt_imp.Rows) {
                                                cmd.CommandText = "INSERT INTO ChineseSeq(keystroke, text, inputSubSeq1, inputSubSeq2, ime, timestamp, freq) VALUES (@keystroke, @text, @inputSubSeq1, @inputSubSeq2, @ime, @timestamp, @freq)";
                                                cmd.Parameters.AddWithValue("@keystroke", row["keystroke"]);
                                                cmd.Parameters.AddWithValue("@text", row["text"]);
                                                cmd.Parameters.AddWithValue("@inputSubSeq1", row["inputSubSeq1"]);
                                                cmd.Parameters.AddWithValue("@inputSubSeq2", row["inputSubSeq2"]);
                                                cmd.Parameters.AddWithValue("@ime", row["ime"]);
                                                cmd.Parameters.AddWithValue("@timestamp", row["timestamp"]);
                                                cmd.Parameters.AddWithValue("@freq", row["freq"]);
                                                cmd.ExecuteNonQuery();
                                                recordNum++;
                                            }
                                        }
                                        trans.Commit();
                                    }
                                    catch (Exception rb) {
                                        trans.Rollback();
                                        throw rb;
                                    }
                                }
                            }
                        }
                        isSimilar = false;
                        // recordNum counts inserted rows only; skipped duplicates are not
                        // reported.
                        MessageBox.Show("匯入完成，新增資料 " + recordNum + "筆", "匯入成功",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return true;
                    }
                    catch (Exception ex) {
                        // Logs target-read and insert failures without a message, and control
                        // falls through to the final return false.
                        CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯入中文記憶快打", ex);
                    }
                }
            } else {
                MessageBox.Show("找不到中文記憶快打資料庫", "警告",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }
    
    }
}

/*
 * Merges rows of the SubSeq table from a SQLite backup file the user picks into the SQLite
 * database at the constructor's path. The whole target table and the whole source table are first
 * read into DataTables. Source rows are then inserted in a single transaction. When the target
 * already had rows, any row whose seq and word both match an existing target row is skipped. True
 * is returned only after the commit and the success message; earlier failures return false.
 */
using System;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using CSharpShareCode;

namespace ObriVex.Library {
    class ImportEngSubseq : ImportBase {

        /// <summary>
        /// Must point to an existing file, or the import is refused before any dialog opens.
        /// </summary>
        private string m_targetDBPath;

        public ImportEngSubseq(string targetDBPath) {
            m_targetDBPath = targetDBPath;
        }

        public override bool ImportTextFile() {
            string targetDB = m_targetDBPath;
            if(File.Exists(targetDB)) {
                string targetConnection = "Data Source=" + targetDB;
                DataTable tarEngSubseqTable = new DataTable();
                DataTable srcEngSubseqTable = new DataTable();
                SQLiteDataAdapter tarSQAdapter;
                int importCount = 0;
                // True when the target already holds rows, which makes the insert loop check for
                // duplicates.
                bool alreadyAppendData = false;

                OpenFileDialog openFileDialog = new OpenFileDialog {
                    Filter = "tbl files (*.tbl)|*.tbl",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Title = "請選擇英文詞庫快打備份檔",
                    FileName = "Going9Backup_EngSubseq.tbl"
                };

                if(openFileDialog.ShowDialog() == DialogResult.OK) {

                    try {
                        // This first connection only reads the target snapshot and is closed
                        // before the source is opened.
                        using(var tarConnection = new SQLiteConnection(targetConnection)) {
                            tarConnection.Open();
                            // 查詢目標資料庫
                            using(SQLiteCommand cmd = tarConnection.CreateCommand()) {
                                cmd.CommandText = "SELECT seq, word, key, timestamp, freq FROM SubSeq";
                                tarSQAdapter = new SQLiteDataAdapter(cmd);
                                tarSQAdapter.Fill(tarEngSubseqTable);

                                if(tarEngSubseqTable.Rows.Count > 0)
                                    alreadyAppendData = true;
                            }
                        }

                        string srcFilePath = openFileDialog.FileName;

                        // A file without a readable SubSeq table with these columns fails here. It
                        // is reported as not being a backup, and false is returned with the target
                        // untouched.
                        using(var srcConnection = new SQLiteConnection("Data Source=" + srcFilePath)) {
                            try {
                                srcConnection.Open();

                                using(SQLiteCommand cmd = srcConnection.CreateCommand()) {
                                    cmd.CommandText = "SELECT seq, word, key, timestamp, freq FROM SubSeq";
                                    tarSQAdapter = new SQLiteDataAdapter(cmd);
                                    tarSQAdapter.Fill(srcEngSubseqTable);


                                    if(tarEngSubseqTable.Rows.Count > 0 && srcEngSubseqTable.Rows.Count > 0)
                                        alreadyAppendData = true;
                                }
                            }
                            catch(Exception ex) {
                                FileLogController.WriteToErrLog("UserDicEditor.匯入英文詞庫快打", ex);
                                MessageBox.Show("並非原始的英文詞庫快打備份檔，請再確認一次"
                                    , "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }
                        }

                        #region 將兩個資料集交集調調
                        // A second connection does the writes, while duplicate checks use the
                        // snapshot read earlier, not the live table.
                        using(var tarConnection = new SQLiteConnection(targetConnection)) {
                            tarConnection.Open();
                            // All inserts share one transaction, so a failure partway leaves the
                            // target unchanged.
                            using(var tarTransaction = tarConnection.BeginTransaction()) {
                                using(var cmdInsert = tarConnection.CreateCommand()) {
                                    cmdInsert.Transaction = tarTransaction;
                                    try {
                                        if(alreadyAppendData) {

                                            // Every source row is compared with every target row.
                                            // For example, a source row with seq 3 and word abc is
                                            // skipped when a target row has seq 3 and word abc,
                                            // even if key, timestamp or freq differ. Newly
                                            // inserted rows are not added to the snapshot, so
                                            // repeats inside the source are not compared with each
                                            // other.
                                            foreach(DataRow src in srcEngSubseqTable.Rows) {
                                                bool duplicated = false;
                                                foreach(DataRow tar in tarEngSubseqTable.Rows) {
                                                    // Values are compared as strings with String.Equals,
                                                    // which is case-sensitive.
                                                    if(src["seq"].ToString().Equals(tar["seq"].ToString())
                                                       && src["word"].ToString().Equals(tar["word"].ToString())) {
                                                        duplicated = true;
                                                        break;
                                                    }
                                                }

                                                if(!duplicated) {
                                                    cmdInsert.CommandText = "INSERT INTO SubSeq(seq, word, key, timestamp, freq) VALUES (@seq, @word, @key, @timestamp, @freq)";
                                                    cmdInsert.Parameters.AddWithValue("@seq", src["seq"]);
                                                    cmdInsert.Parameters.AddWithValue("@word", src["word"]);
                                                    cmdInsert.Parameters.AddWithValue("@key", src["key"]);
                                                    cmdInsert.Parameters.AddWithValue("@timestamp", src["timestamp"]);
                                                    cmdInsert.Parameters.AddWithValue("@freq", src["freq"]);
                                                    cmdInsert.ExecuteNonQuery();
                                                    // Counts only rows actually inserted, which the
                                                    // final message reports.
                                                    importCount++;
                                                }
                                            }
                                            
                                        }
                                        else {
                                            // With an empty target, every source row is inserted
                                            // without comparison.
                                            foreach(DataRow src in srcEngSubseqTable.Rows) {
                                                cmdInsert.CommandText = "INSERT INTO SubSeq(seq, word, key, timestamp, freq) VALUES (@seq, @word, @key, @timestamp, @freq)";
                                                cmdInsert.Parameters.AddWithValue("@seq", src["seq"]);
                                                cmdInsert.Parameters.AddWithValue("@word", src["word"]);
                                                cmdInsert.Parameters.AddWithValue("@key", src["key"]);
                                                cmdInsert.Parameters.AddWithValue("@timestamp", src["timestamp"]);
                                                cmdInsert.Parameters.AddWithValue("@freq", src["freq"]);
                                                cmdInsert.ExecuteNonQuery();
                                                importCount++;
                                            }
                                        }


                                        tarTransaction.Commit();
                                    }
                                    catch(Exception ex) {
                                        // After the rollback, the rethrown exception reaches the
                                        // outer catch, which logs it and returns false.
                                        tarTransaction.Rollback();
                                        throw ex;
                                    }
                                }
                            }
                        }
                        #endregion
                        alreadyAppendData = false;
                        MessageBox.Show("匯入完成，新增資料 " + importCount.ToString() + "筆", "匯入成功", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return true;
                    }
                    catch(Exception ex) {
                        // Errors while reading the target or writing are logged without a message
                        // box, and the method falls through to return false.
                        FileLogController.WriteToErrLog("UserDicEditor.匯入英文詞庫快打", ex);
                    }
                }
            }
            else {
                // The target database is missing, so no file dialog is shown.
                MessageBox.Show("找不到英文詞庫快打資料庫", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }
    }
}

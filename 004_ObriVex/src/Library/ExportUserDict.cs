/*
 * Backs up the custom entries of the user dictionary, the profile rows with isCustom = 1, to a
 * UTF-8 text file the user chooses. The file starts with a marker line, followed by one line per
 * row holding the keystrokes and the pattern separated by a tab; frequency and time data are not
 * written. The save dialog's OpenFile creates the target file before the query runs. An empty
 * result is therefore signalled by a thrown exception, and the catch block matches its message to
 * delete that file and show a warning.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace ObriVex.Library {
    internal class ExportUserDict : ExportBase {
        string m_targetDBPath;
        public ExportUserDict(string targetDBPath) {
            m_targetDBPath = targetDBPath;
        }
        //所有使用者詞庫輸出為文字檔
        string m_docUDicIndicator = "<!--Going9UserDictBackUp-Begin-->";
        public override void ExportTextFile() {
            string targetDB = m_targetDBPath; //目標資料庫
            if (System.IO.File.Exists(targetDB)) {
                string constr = "Data Source=" + targetDB;
                StringBuilder textUserDict = new StringBuilder();
                byte[] userDictBytes;
                int recordNum = 0;
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "txt files (*.txt)|*.txt";
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.Title = "請選擇準備將使用者辭庫資料匯出到何處";
                saveFileDialog.FileName = "Going9Backup_UserDict.txt";

                //檢查資料是否存在
                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    try {
                        //取出資料庫內的現有資料
                        using (System.IO.Stream fs = saveFileDialog.OpenFile()) { //目標檔
                            if (fs != null) {
                                using (SQLiteConnection dbCon = new SQLiteConnection(constr)) {
                                    dbCon.Open();
                                    using (SQLiteCommand cmd = dbCon.CreateCommand()) {
                                        cmd.CommandText = "SELECT keystrokes, pattern FROM profile WHERE isCustom = 1";
                                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                                        if (reader.HasRows) {
                                            textUserDict.AppendLine(m_docUDicIndicator);
                                            while (reader.Read())
                                            {
                                                recordNum++;
                                                // ASCII spaces and full-width spaces are removed
                                                // from the pattern only, never from the keystrokes.
                                                // For example, keystrokes "k1" with pattern "A B"
                                                // become the line k1, a tab, AB.
                                                textUserDict.AppendLine(reader.GetString(0) + "\t" + reader.GetString(1).Replace(" ", "").Replace("　", ""));
                                            }
                                            //詞庫不包含頻率與時間資訊
                                        }
                                        else
                                            throw new Exception("沒有使用者辭庫資料");
                                    }
                                }
                                //轉成Bytes迴圈寫入檔案
                                if (textUserDict.Length > 0) {
                                    // GetBytes emits no byte order mark, so the file is UTF-8 with
                                    // no preamble.
                                    userDictBytes = Encoding.UTF8.GetBytes(textUserDict.ToString());
                                    fs.Write(userDictBytes, 0, userDictBytes.Length);
                                }
                            }
                        }
                        // This line is reached only when no exception was thrown, so at least one
                        // custom row was written.
                        MessageBox.Show("使用者辭庫已經成功備份到 " + saveFileDialog.FileName, "備份成功",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }catch (Exception ex) {
                        if (ex.Message.Equals("沒有使用者辭庫資料")) {
                            //刪除剛剛存好的空資料
                            if (System.IO.File.Exists(saveFileDialog.FileName))
                                System.IO.File.Delete(saveFileDialog.FileName);
                            MessageBox.Show("沒有使用者辭庫資料", "警告",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        // Other failures are only logged, and whatever was written to the chosen
                        // file stays in place.
                        CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯出使用者辭庫", ex);
                    }
                    
                }
            }else {
                MessageBox.Show("沒有使用者詞庫資料", "警告",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

}

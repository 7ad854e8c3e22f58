/*
 * Writes the rows of the uddTable phrase table in a SQLite database to a user-chosen UTF-8 text
 * file. It first checks that the database file exists, then asks for a destination with a save
 * dialog. It reads the key and text columns and builds the whole output in memory before writing
 * it in one call. Output starts with a header line, which the importer in this document requires
 * as its first non-empty line, followed by one line per row holding the key, a tab and the text.
 * Errors during reading or writing are logged and not shown to the user.
 */
using CSharpShareCode;
using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ObriVex.Library
{
    internal class ExportUserPhrase : ExportBase
    {
        #region Instance method(s)

        //片語資料庫路徑
        private string m_targetDBPath;

        //片語備份資料Initial標頭
        private string m_docPhraseIndicator = "<!--Going9PhraseBackUp-Begin-->";

        //實例初始化
        public ExportUserPhrase(string targetDBPath)
        {
            m_targetDBPath = targetDBPath;
        }

        //匯出片語
        public override void ExportTextFile()
        {
            var path = this.m_targetDBPath;
            if (File.Exists(path))
            {
                var connectionString = "Data Source=" + path;

                var sbldr = new StringBuilder();
                byte[] data = null;

                //開啟檔案
                SaveFileDialog s = new SaveFileDialog();
                s.Filter = "txt files (*.txt)|*.txt";
                s.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                s.OverwritePrompt = true;
                s.Title = "請選擇準備將片語資料匯出到何處";
                s.FileName = "Going9Backup_Phrase.txt";
                if (s.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // OpenFile creates or truncates the chosen file before the database is
                        // read, so the no-rows return below leaves that file empty.
                        using (Stream fileStream = s.OpenFile())
                        {
                            if (fileStream != null)
                            {
                                //開始讀取檔案
                                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                                {
                                    conn.Open();
                                    using (SQLiteCommand cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = "SELECT uddkey, uddtext FROM uddTable";
                                        // The header written first must stay identical to the
                                        // importer's header string, because the importer compares
                                        // the first non-empty line against it exactly.
                                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                                        if (rdr.HasRows)
                                        {
                                            //片語匯出開始
                                            sbldr.AppendLine(m_docPhraseIndicator);
                                            // Half-width and full-width (U+3000) spaces are
                                            // stripped from keys only, while the text is written
                                            // as stored, so each line is the normalized key, a tab
                                            // and the raw text.
                                            while (rdr.Read())
                                            {
                                                //因為全形半形和符號的問題，要轉換成半型的空白再轉換成TAB 檔
                                                sbldr.AppendLine(rdr.GetString(0).Replace(" ", "").Replace("\u3000", "") + "\t" + rdr.GetString(1));
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("沒有片語資料", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            return;
                                        }
                                    }
                                }
                                //開始寫出檔案
                                if (sbldr.Length > 0)
                                {
                                    // UTF8.GetBytes emits no byte-order mark, and the importer
                                    // reads with a UTF-8 StreamReader, which accepts the file
                                    // either way.
                                    data = System.Text.Encoding.UTF8.GetBytes(sbldr.ToString());
                                    fileStream.Write(data, 0, data.Length);
                                }
                            }
                        }
                        // This line is only reached without an exception, because the no-rows
                        // branch returns before it.
                        MessageBox.Show("片語資料已經成功匯出到 " + s.FileName, "匯出成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯出片語", ex);
                    }
                }
            }
            else
            {
                MessageBox.Show("沒有片語資料", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion
    }
}

/*
 * Merges phrases from a text file made by the exporter in this document into the uddTable table of
 * a SQLite database. It loads every stored key and text pair into memory, then parses the chosen
 * file line by line into key and text pairs. It inserts each parsed pair that is not already
 * stored, all inside one transaction that is committed before results are reported. Lines that
 * fail to parse are counted and their line numbers collected instead of stopping the import. When
 * any exist, a sentinel exception routes control to a branch that writes an import log and offers
 * to open it in Notepad. The method returns true only when the import commits and no line failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Data.Common;
using System.Windows.Forms;
using CSharpShareCode;
using Go9Util;
using System.Text;

namespace ObriVex.Library
{
    internal class ImportUserPhrase : ImportBase
    {
        #region Instance method(s)

        //片語資料庫路徑
        private string m_targetDBPath;

        //片語備份資料Initial標頭
        private string m_docPhraseIndicator = "<!--Going9PhraseBackUp-Begin-->";

        //實例初始化
        public ImportUserPhrase(string targetDBPath)
        {
            this.m_targetDBPath = targetDBPath;
        }

        //匯入片語
        public override bool ImportTextFile()
        {
            string path = this.m_targetDBPath;
            if (File.Exists(path))
            {
                string connectionString = "Data Source=" + path;

                // Each entry is a three-element array whose index 1 holds the normalized key and
                // index 2 the text, and the duplicate check compares only those two.
                List<string[]> dbPhraseList = new List<string[]>();
                List<string[]> txtPhraseList = new List<string[]>();
                string faultLine = "";
                string[] arrLn = new string[3];
                int added = 0; // for counting successfully added entry
                int faulted = 0; //for counting failed adding entry
                int skip = 0; //for counting skipped duplicate entry
                int r_index = 0; //deal with same key duplicate issue
                // Every line read is counted, including blank lines and the header, so the
                // recorded numbers match the file's 1-based line numbers.
                int fileLine = 0; //for counting txt file line
                bool dbHasData = false; //check if datatable has data
                // The header is checked against the first non-empty line, so blank lines before it
                // are skipped.
                bool isFirstLine = true;
                //開啟檔案
                OpenFileDialog f = new OpenFileDialog();
                f.Filter = "txt files (*.txt)|*.txt";
                f.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                f.Title = "請選擇片語資料備份檔";
                f.FileName = "Going9Backup_Phrase.txt";
                if (f.ShowDialog() == DialogResult.OK)
                {
                    using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                    {
                        conn.Open();
                        // The transaction begins before the SELECT, but it is attached to the
                        // command only at the insert stage.
                        SQLiteTransaction trans = conn.BeginTransaction();
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            try
                            {
                                //把uddTable的key和txt資料都load出來，用來過濾掉重複的資料
                                cmd.CommandText = "SELECT uddkey, uddtext FROM uddTable";
                                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                                {
                                    if (dataReader.HasRows)
                                    {
                                        r_index = 0;

                                        while (dataReader.Read())
                                        {
                                            r_index += 1;
                                            arrLn.SetValue(r_index.ToString(), 0);
                                            // Database keys get the same space stripping as keys
                                            // from the file, so both sides compare on equal terms.
                                            arrLn.SetValue(dataReader.GetString(0).Replace(" ", "").Replace("\u3000", ""), 1);
                                            arrLn.SetValue(dataReader.GetString(1), 2);
                                            dbPhraseList.Add(arrLn);

                                            // A new array is required because the list stores the
                                            // reference, and reusing one array would make every
                                            // entry hold the last row's values.
                                            arrLn = new string[3];
                                        }
                                        dbHasData = true;
                                    }
                                }
                                //開始讀取備份檔，基本上只處理兩欄的表
                                using (StreamReader sr = new StreamReader(f.FileName, Encoding.UTF8))
                                {
                                    string strLn = "";
                                    string key_in = "";
                                    string value_in = "";
                                    while (sr.Peek() >= 0)
                                    {
                                        // Any exception here, including the deliberate one for
                                        // blank fields, marks the line as faulted, and reading
                                        // then continues with the next line.
                                        try
                                        {
                                            r_index = 0;
                                            fileLine += 1;
                                            strLn = sr.ReadLine();
                                            if (!string.IsNullOrEmpty(strLn))
                                            {
                                                if (isFirstLine)
                                                {
                                                    // A wrong header aborts before any insert, and the
                                                    // method returns false.
                                                    if (!strLn.Equals(m_docPhraseIndicator))
                                                    {
                                                        MessageBox.Show(f.FileName + " 並非原始的片語備份檔，請再確認一次", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                        return false;
                                                    }
                                                    else
                                                    {
                                                        isFirstLine = false;
                                                    }
                                                }
                                                else if (!String.IsNullOrEmpty(strLn))
                                                {
                                                    r_index += 1;
                                                    // A line without a tab makes IndexOf return -1 and
                                                    // Substring throw, so that line is counted as
                                                    // faulted. Only the first tab splits the line: for
                                                    // "ab c\tx\ty" the key becomes "abc" and the text
                                                    // "x\ty".
                                                    key_in = strLn.Substring(0, strLn.IndexOf("\t")).Replace(" ", "").Replace("\u3000", "");
                                                    value_in = strLn.Remove(0, strLn.IndexOf("\t") + 1);
                                                    // Keys are cut to their first 10 characters after
                                                    // space stripping, so "abcdefghijkl" becomes
                                                    // "abcdefghij".
                                                    if (key_in.Length > 10)
                                                    {
                                                        key_in = key_in.Substring(0, 10);
                                                    }
                                                    // This rejects pairs whose key or text contains only
                                                    // half-width spaces, full-width spaces and tabs; the
                                                    // throw is caught below and recorded with this
                                                    // line's number.
                                                    if (String.IsNullOrEmpty(key_in.Replace(" ", "").Replace("\u3000", "").Replace("\t", "")) || String.IsNullOrEmpty(value_in.Replace(" ", "").Replace("\u3000", "").Replace("\t", "")))
                                                    {
                                                        throw new Exception();
                                                    }
                                                    arrLn.SetValue(r_index.ToString(), 0);
                                                    arrLn.SetValue(key_in, 1);
                                                    arrLn.SetValue(value_in, 2);
                                                    txtPhraseList.Add(arrLn);

                                                    arrLn = new string[3];
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            faultLine = (faultLine + fileLine.ToString()) + " ";
                                            faulted += 1;
                                        }
                                    }
                                }
                                // Attaching the transaction here places the inserts below in the
                                // transaction opened above, and they become durable at Commit.
                                cmd.Transaction = trans;

                                if (dbHasData)
                                {
                                    foreach (string[] a in txtPhraseList)
                                    {
                                        bool needCheckNextTxtPhraseItem = false;
                                        // A pair counts as a duplicate only when both its key and
                                        // its text match a stored row. With a stored ("abc",
                                        // "hello"), the file line "a b c\thello" is skipped and
                                        // "abc\thi" is inserted. Parsed pairs are compared only
                                        // with database rows, not with each other.
                                        foreach (string[] d in dbPhraseList)
                                        {
                                            if (a[1].Equals(d[1]) && a[2].Equals(d[2]))
                                            {
                                                needCheckNextTxtPhraseItem = true;
                                                skip += 1;
                                                break;
                                            }
                                        }
                                        if (needCheckNextTxtPhraseItem == false)
                                        {
                                            cmd.CommandText = "INSERT INTO uddTable(uddkey, uddtext, timestamp) VALUES (@key,@text,@timestamp)";
                                            cmd.Parameters.AddWithValue("@key", a[1]);
                                            cmd.Parameters.AddWithValue("@text", a[2]);
                                            // Each row's timestamp is taken at the moment that row
                                            // is inserted.
                                            cmd.Parameters.AddWithValue("@timestamp", Go9.ConvertDateTimeToUnixTimestamp(DateTime.Now.ToLocalTime()));
                                            cmd.ExecuteNonQuery();
                                            added += 1;
                                        }
                                    }
                                }
                                else
                                {
                                    // When the table is empty, every parsed pair is inserted
                                    // without comparison.
                                    foreach (string[] a in txtPhraseList)
                                    {
                                        cmd.CommandText = "INSERT INTO uddTable(uddkey, uddtext, timestamp) VALUES (@key,@text,@timestamp)";
                                        cmd.Parameters.AddWithValue("@key", a[1]);
                                        cmd.Parameters.AddWithValue("@text", a[2]);
                                        cmd.Parameters.AddWithValue("@timestamp", Go9.ConvertDateTimeToUnixTimestamp(DateTime.Now.ToLocalTime()));
                                        cmd.ExecuteNonQuery();
                                        added += 1;
                                    }
                                }

                                // Commit happens before the fault check, so parsed rows stay saved
                                // even when some lines failed.
                                trans.Commit();
                                dbHasData = false;
                                MessageBox.Show("匯入完成，新增資料 " + added.ToString() + "筆", "訊息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                if (faulted > 0)
                                {
                                    // This is a sentinel exception: the catch below recognizes it
                                    // by its exact message text, so both strings must stay
                                    // identical.
                                    throw new Exception("部分匯入失敗");
                                }
                                return true;
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.Equals("部分匯入失敗"))
                                {
                                    // The log receives the counts of added, skipped and faulted
                                    // lines, plus the failed line numbers.
                                    new Utility().WriteToUserImportErrLog("匯入片語", f.FileName, added, skip, faulted,faultLine);
                                    // The log path is derived by replacing the chosen path's
                                    // extension, e.g. "a.txt" becomes "a_ImportLog.txt"; this name must
                                    // match what WriteToUserImportErrLog writes for the existence
                                    // check to find it.
                                    DialogResult result = MessageBox.Show("有 " + faulted.ToString() + " 筆資料因格式不正確，尚未匯入，詳細描述請檢視匯入記錄檔 " + Path.ChangeExtension(f.FileName, null) + "_ImportLog.txt \n\n 是否要立即檢視匯入記錄檔?", "備註:", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result == DialogResult.Yes)
                                    {
                                        // Notepad is launched only if a log file exists under the
                                        // derived name.
                                        if (File.Exists(Path.ChangeExtension(f.FileName, null) + "_ImportLog.txt"))
                                        {
                                            System.Diagnostics.Process.Start("notepad.exe", Path.ChangeExtension(f.FileName, null) + "_ImportLog.txt");
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other exception, such as one from the SELECT, from
                                    // opening the backup file or from an insert, undoes all
                                    // inserts before it is logged.
                                    trans.Rollback();
                                    CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯入片語", ex);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("找不到片語資料庫", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // This is reached after a cancelled dialog, a missing database, a partial import or
            // any other caught error.
            return false;
        }
        #endregion
    }
}

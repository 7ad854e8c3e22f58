/*
 * Restores a symbol table by merging a backup text file that the user picks into an existing table
 * file. ImportTextFile first copies the table to a .bak file and asks for the backup file. It then
 * parses both files into key and content rows, merges the backup rows into the table rows by key,
 * rewrites the table and reports a count. Most failures restore the .bak copy and write the error
 * log. Format errors on single backup lines are only counted and written to an import log, and the
 * merged table is kept.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;


namespace ObriVex.Library
{
    class ImportSymbol : ImportBase
    {
        /// <summary>
        /// Path of the table file that is read, backed up and rewritten; its backup path is this
        /// path with ".tbl" replaced by ".bak".
        /// </summary>
        private string m_targetDBPath;
        /// <summary>
        /// Must exactly match the first non-empty line of the chosen backup file, or the import
        /// stops before anything is merged or written.
        /// </summary>
        private string m_docSymbolIndicator = "<!--Going9SymbolBackUp-Begin-->";

        /// <summary>
        /// Only stores the path; the file is not checked until ImportTextFile runs.
        /// </summary>
        public ImportSymbol(string targetDBPath)
        {
            m_targetDBPath = targetDBPath;
        }

        /// <summary>
        /// Returns true only when every backup line parsed and the table was rewritten. It returns
        /// false when the table is missing, the dialog is cancelled, the header does not match, any
        /// step throws, or some backup lines were rejected; in that last case the merged table has
        /// already been written.
        /// </summary>
        public override bool ImportTextFile()
        {
            string[] rowFields;
            string[] splitKeyWords;
            bool hasTargetContent;
            int updateRecordCount = 0;
            int insertRecordCount = 0;
            int errorRecordCount = 0;
            int lineIndex = 0;
            bool isFirstRow;
            bool success = false;
            if (File.Exists(m_targetDBPath))
            {
                // The backup copy is taken before the dialog opens, so it exists even if the user
                // then cancels; the catch below copies it back over the table on failure.
                File.Copy(m_targetDBPath, m_targetDBPath.Replace(".tbl", ".bak"), true);
                List<string[]> targetRowList = new List<string[]>();
                List<string[]> sourceRowList = new List<string[]>();
                string source = "";
                string targetBPMPart = "";
                string targetContent = "";
                string errString = "";
                hasTargetContent = false;
                bool isFirstLine = true;
                // The dialog lists only .txt files and proposes a default backup name in the
                // user's documents folder.
                OpenFileDialog SearchOpenFileDialog = new OpenFileDialog();
                SearchOpenFileDialog.Filter = "txt files (*.txt)|*.txt";
                SearchOpenFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SearchOpenFileDialog.Title = "請選擇符號表資料備份檔";
                SearchOpenFileDialog.FileName = "Going9Backup_Symbol.txt";
                if (SearchOpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Reads the current table into key and content rows; a malformed line here
                        // throws straight to the outer catch, which restores the backup and aborts
                        // the whole import.
                        using (StreamReader sr = new StreamReader(m_targetDBPath, Encoding.UTF8))
                        {
                            while (sr.Peek() >= 0)
                            {
                                source = sr.ReadLine();
                                if (!string.IsNullOrEmpty(source))
                                {
                                    // A line that starts with a tab throws. A line with no tab
                                    // makes IndexOf return -1, so Substring throws as well. The
                                    // key is the text before the first tab, trimmed.
                                    if (source.IndexOf("\t") != 0)
                                    {
                                        targetBPMPart = source.Substring(0, source.IndexOf("\t")).Trim();
                                    }
                                    else
                                    {
                                        throw (new Exception("資料格式錯誤"));
                                    }
                                    // Everything after the first tab is the content; later tabs
                                    // are deleted rather than turned into spaces, so "a", tab, "b"
                                    // becomes "ab".
                                    targetContent = source.Remove(0, source.IndexOf("\t") + 1);
                                    while (targetContent.IndexOf("\t") != -1)
                                    {
                                        targetContent = targetContent.Remove(targetContent.IndexOf("\t"), 1);
                                    }
                                    // Content is reduced to its space-separated words, each
                                    // followed by one space, so "x   y" becomes "x y " with a
                                    // trailing space; content with no words throws.
                                    splitKeyWords = targetContent.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    targetContent = "";
                                    if (splitKeyWords.Length <= 0)
                                    {
                                        throw (new Exception("資料格式錯誤"));
                                    }
                                    foreach (string keyWord in splitKeyWords)
                                    {
                                        targetContent += keyWord + " ";
                                        if (keyWord.Length < 1)
                                        {
                                            throw (new Exception("資料格式錯誤"));
                                        }
                                    }


                                    // Row layout used throughout: index 0 is the key, index 1 the
                                    // normalized content.
                                    rowFields = new string[2];
                                    rowFields.SetValue(targetBPMPart, 0);
                                    rowFields.SetValue(targetContent, 1);

                                    targetRowList.Add(rowFields);
                                }
                            }
                        }
                        // Parses the chosen backup with the same rules, but each line has its own
                        // try, so a bad line is only counted and recorded.
                        using (StreamReader sr = new StreamReader(SearchOpenFileDialog.FileName, Encoding.UTF8))
                        {

                            source = "";

                            while (sr.Peek() >= 0)
                            {
                                try
                                {
                                    // Counts every line read, including blank lines and the
                                    // header, so recorded numbers are 1-based line positions in
                                    // the file.
                                    lineIndex++;
                                    source = sr.ReadLine();
                                    if (!string.IsNullOrEmpty(source))
                                    {
                                        // Blank lines before the header are skipped. The first
                                        // non-empty line must be the indicator; otherwise a
                                        // warning is shown and the method returns false with the
                                        // table untouched, though the .bak copy already exists.
                                        if (isFirstLine)
                                        {
                                            if (source.Equals(m_docSymbolIndicator))
                                            {
                                                isFirstLine = false;
                                                continue;
                                            }
                                            else
                                            {
                                                MessageBox.Show(SearchOpenFileDialog.FileName + " 並非原始的符號表備份檔，請再確認一次", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            if (source.IndexOf("\t") != 0)
                                            {
                                                targetBPMPart = source.Substring(0, source.IndexOf("\t")).Trim();
                                            }
                                            else
                                            {
                                                throw (new Exception("資料格式錯誤"));
                                            }
                                            targetContent = source.Remove(0, source.IndexOf("\t") + 1);
                                            while (targetContent.IndexOf("\t") != -1)
                                            {
                                                targetContent = targetContent.Remove(targetContent.IndexOf("\t"), 1);
                                            }
                                            splitKeyWords = targetContent.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                            targetContent = "";
                                            if (splitKeyWords.Length <= 0)
                                            {
                                                throw (new Exception("資料格式錯誤"));
                                            }
                                            foreach (string keyWord in splitKeyWords)
                                            {
                                                targetContent += keyWord + " ";
                                                if (keyWord.Length < 1)
                                                {
                                                    throw (new Exception("資料格式錯誤"));
                                                }
                                            }
                                            rowFields = new string[2];
                                            rowFields.SetValue(targetBPMPart, 0);
                                            rowFields.SetValue(targetContent, 1);
                                            sourceRowList.Add(rowFields);
                                        }
                                        // Makes sure the header check runs only once.
                                        isFirstLine = false;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Line numbers of rejected lines are joined with trailing
                                    // spaces for the import log, e.g. "3 7 ".
                                    errString += lineIndex + " ";
                                    errorRecordCount++;
                                }
                            }
                        }


                        // With an empty table, every backup row is appended and counted, and
                        // duplicate keys within the backup are all kept.
                        if (targetRowList.Count==0)
                        {
                            foreach (string[] sourceRow in sourceRowList)
                            {
                                rowFields = new string[2];
                                rowFields.SetValue(sourceRow[0], 0);
                                rowFields.SetValue(sourceRow[1], 1);

                                targetRowList.Add(rowFields);
                                updateRecordCount++;
                            }
                        }
                        else
                        {
                            // Otherwise each backup row is matched against the table by exact,
                            // case-sensitive key using a linear scan, so the work grows with the
                            // product of the two row counts.
                            foreach (string[] sourceRow in sourceRowList)
                            {
                                hasTargetContent = false;
                                foreach (string[] targetRow in targetRowList)
                                {
                                    // Only the first table row with the key is updated. A later
                                    // backup row with the same key overwrites an earlier one,
                                    // including one appended moments before.
                                    if (sourceRow[0].Equals(targetRow[0]))
                                    {
                                        // The count includes changed contents and appended keys,
                                        // but not matches whose content is already identical.
                                        if (!targetRow[1].Equals(sourceRow[1]))
                                        {
                                            updateRecordCount++;
                                        }

                                        targetRow[1] = sourceRow[1];
                                        hasTargetContent = true;
                                        break;
                                    }
                                }
                                // Unmatched keys go at the end, so existing rows keep their order
                                // and new ones follow in backup order.
                                if (!hasTargetContent)
                                {
                                    rowFields = new string[2];
                                    rowFields.SetValue(sourceRow[0], 0);
                                    rowFields.SetValue(sourceRow[1], 1);

                                    targetRowList.Add(rowFields);
                                    updateRecordCount++;
                                }
                            }
                        }

                        // Overwrites the table in UTF-8 with one key, tab and content per line; a
                        // separator is written before each row after the first, so the file has no
                        // trailing newline.
                        using (StreamWriter writer = new StreamWriter(m_targetDBPath, false, Encoding.UTF8))
                        {
                            isFirstRow = true;
                            foreach (string[] targetRow in targetRowList)
                            {
                                if (isFirstRow)
                                {
                                    writer.Write(targetRow[0] + "\t" + targetRow[1]);
                                }
                                else
                                {
                                    writer.Write(writer.NewLine + targetRow[0] + "\t" + targetRow[1]);
                                }
                                isFirstRow = false;
                            }
                        }
                        hasTargetContent = false;
                        // The count is shown even when some lines failed, before the
                        // partial-failure signal below.
                        MessageBox.Show("匯入完成，新增資料 " + updateRecordCount.ToString() + "筆", "訊息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Throwing this message sends a partial import into the log branch of the
                        // catch, which leaves the rewritten table in place and success false.
                        if (errorRecordCount > 0)
                        {
                            throw new Exception("部分匯入失敗");
                        }
                        success = true;
                    }
                    catch (Exception exp)
                    {
                        // Branches on the exact message text, so this string must stay identical
                        // to the one thrown above.
                        if (exp.Message.Equals("部分匯入失敗"))
                        {
                            new Utility().WriteToUserImportErrLog("匯入符號表", SearchOpenFileDialog.FileName, updateRecordCount, insertRecordCount, errorRecordCount, errString);
                            // The log path shown and opened is the chosen file name with its
                            // extension replaced, e.g. "Going9Backup_Symbol.txt" becomes
                            // "Going9Backup_Symbol_ImportLog.txt".
                            DialogResult isOpenFileMsgBox = MessageBox.Show("有 " + errorRecordCount.ToString() + " 筆資料因格式不正確，尚未匯入，詳細描述請檢視匯入記錄檔 " + Path.ChangeExtension(SearchOpenFileDialog.FileName, null) + "_ImportLog.txt \n\n 是否要立即檢視匯入記錄檔?", "備註:", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (isOpenFileMsgBox == DialogResult.Yes)
                            {
                                if (File.Exists(Path.ChangeExtension(SearchOpenFileDialog.FileName, null) + "_ImportLog.txt"))
                                    Process.Start("notepad.exe", Path.ChangeExtension(SearchOpenFileDialog.FileName, null) + "_ImportLog.txt");
                            }
                        }
                        else
                        {
                            // Any other failure, including one while reading or writing the table,
                            // copies the .bak file back over the table before the exception is
                            // logged.
                            if(File.Exists(m_targetDBPath.Replace(".tbl", ".bak")))
                                File.Copy(m_targetDBPath.Replace(".tbl", ".bak"), m_targetDBPath, true);
                            CSharpShareCode.FileLogController.WriteToErrLog("UserDicEditor.匯入符號表", exp);
                        }
                    }
                }
            }
            else
            {
                // When the table file is absent, no backup is made, no file is asked for, and the
                // method returns false.
                MessageBox.Show("找不到符號表資料庫", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return success;
        }
    }
}

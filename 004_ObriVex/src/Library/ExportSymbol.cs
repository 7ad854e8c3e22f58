/*
 * Copies the symbol table file at the constructor's path, line by line, into a text file the user
 * chooses. A marker line is written before the copied content. The outcome is reported in message
 * boxes, and errors are written to the error log.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Data.SQLite;
using System.IO;
using System.Text;
using ObriVex;
using CSharpShareCode;

namespace ObriVex.Library {
    class ExportSymbol : ExportBase {
        private string m_targetDBPath;
        /// <summary>
        /// Written as the first line of every export, ahead of the copied lines.
        /// </summary>
        private string m_docSymbolIndicator = "<!--Going9SymbolBackUp-Begin-->";

        public ExportSymbol(string targetDBPath) {
            m_targetDBPath = targetDBPath;
        }

        public override void ExportTextFile() {
            string sourceDB = m_targetDBPath;
            // When the source is missing, a warning is shown and no dialog opens.
            if (File.Exists(sourceDB)) {
                int currentCount = 0;
                SaveFileDialog saveFileDialog = new SaveFileDialog {
                    Filter = "txt files (*.txt)|*.txt",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    OverwritePrompt = true,
                    Title = "請選擇準備將符號表資料匯出到何處",
                    FileName = "Going9Backup_Symbol.txt"
                };

                // Cancelling the dialog writes nothing.
                if(saveFileDialog.ShowDialog() == DialogResult.OK) {

                    try {
                        // The database file is read as UTF-8 text, not opened through SQLite.
                        using(var sr = new StreamReader(sourceDB, Encoding.UTF8)) {
                            string line = "";
                            // Passing false replaces any existing file; the dialog's
                            // OverwritePrompt has already asked the user.
                            using (var sw = new StreamWriter(saveFileDialog.FileName, false, Encoding.UTF8)) {
                                sw.WriteLine(m_docSymbolIndicator);
                                while (sr.Peek() >= 0) {
                                    line = sr.ReadLine();
                                    sw.WriteLine(line);
                                    // Counts copied lines without the marker, so an empty source
                                    // still leaves a file with only the marker but is reported as
                                    // having no data.
                                    currentCount++;
                                }
                            }
                            
                        }

                        if(currentCount == 0) {
                            MessageBox.Show("沒有符號表資料",
                                "訊息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else {

                            MessageBox.Show("符號表資料已經成功匯出到 " + saveFileDialog.FileName,
                                "匯出成功", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            
                        }
                    }
                    catch(Exception ex) {
                        // Failures are logged only; no message box is shown.
                        FileLogController.WriteToErrLog("UserDicEditor.匯出符號表", ex);
                    }
                   
                }

            }
            else {
                MessageBox.Show("符號表檔案不存在", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}

/*
 * Runs an online product update from a small dialog. On load it reads the product ID from
 * Product.ini beside the executable, finds the install folder, and then takes one of three paths
 * chosen by Program flags and a local delay-record marker file. The update itself runs on a worker
 * thread through a COM update object, while the click handler pumps messages until the shared
 * szResult field holds a result code; that code is set either by the worker or by a 25-minute
 * timer that aborts it. UpdateRecord.log is copied to a .bak file before the worker starts:
 * failure and cancel paths move it back, and success paths delete it and write UpdateFinish=0 to
 * Product.ini. Closing the form ends the whole process.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Go9Util;
using System.IO;
using ProductUpdateCOM;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace IQUpdateGoing9
{
    public partial class Form1 : Form
    {
        private const string m_szUpdateURL = "update.NC91.updates.example/ProductUpdate";
        /// <summary>
        /// Filled in Form1_Load and used to build every UpdateFile path below, so it must be set
        /// before any update call.
        /// </summary>
        private string m_InstallDir = "";
        /// <summary>
        /// Worker thread running UpdateProcess; the timer handler and FormClosing abort it, and
        /// FormClosing also clears it.
        /// </summary>
        private System.Threading.Thread m_UpdateProcess = null;
        /// <summary>
        /// Shared by isHaveNewVersion, UpdateProcess and btClose_Click; each of the first two
        /// replaces it with a new COM instance, and the close button sets Cancel on whichever
        /// instance is current.
        /// </summary>
        private ProductUpdateCOM.DJProductUpdateCom djPU;
        private System.Timers.Timer aTimer = new System.Timers.Timer();
        /// <summary>
        /// Result code shared across threads: the click handler empties it and then waits for it,
        /// and the worker or the timer handler fills it. The switch in btUpdate_Click reads it.
        /// </summary>
        private string szResult = "";
        /// <summary>
        /// Overwritten in Form1_Load with the ID read from Product.ini.
        /// </summary>
        private string m_szProductID = "NC91";

        /// <summary>
        /// Returns true when Windows reports a connection; the flags it writes are ignored by
        /// CheckInternetConnectState.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(ref uint lpdwFlags, uint dwReserved);

        public Form1()
        {
            InitializeComponent();
            Control.CheckForIllegalCrossThreadCalls = false;
            Capture = false;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Product.ini is read from the executable's own folder, not from the install folder.
            Go9Util.IniFileController iniProduct = new IniFileController(Path.Combine(Application.StartupPath, "Product.ini"));
            m_szProductID = iniProduct.IniReadValue("Product", "ID");
            m_InstallDir = Go9.GetGoing9InstallDir();
            string delayUpdatefile = Path.Combine(m_InstallDir, "UpdateFile\\DelayUpdateRecord");
            iniProduct = null;

            #region $只檢查線上更新的狀態$
            // Check-only mode: nothing is downloaded; the new-version dialog is shown only when
            // the server reports a newer version, and the form closes either way.
            if (Program.m_IsNoteUpdateOnly == true)
            {
                if (isHaveNewVersion())
                {
                    using (NoteUpdateVersion dlgNoteUpdate = new NoteUpdateVersion())
                    {
                        dlgNoteUpdate.ShowDialog(this);
                    }
                }
                Close();
                return;
            }
            #endregion

            #region $檢查其他不正常狀況$
            // The delay-update path runs only when the local marker file exists; it closes the
            // form if fetching the server's record fails, and otherwise falls through to the
            // normal check.
            if (CheckFirstTimeLocalFile(delayUpdatefile) && !GetDelayUpdateLogFile(m_InstallDir, delayUpdatefile))
            {
                Close();
                return;
            }
            #endregion

            #region $檢查是否有新版$
            UpdateCheck();
            #endregion

            // The designer starts the bar as Marquee, so it is switched to Blocks until an update
            // actually runs.
            progressBar1.Style = ProgressBarStyle.Blocks;
        }

        #region $For 線上更新 DELAY UPDATE 處理$
        /// <summary>
        /// Replaces the local UpdateRecord.log with the record the server keeps for this build, and
        /// returns false after telling the user why at any failed step. The steps run in order:
        /// connection check, two server probes, backup by rename, download, and removal of the
        /// local marker. A false result makes Form1_Load close the form.
        /// </summary>
        private bool GetDelayUpdateLogFile(string installDir, string delayUpdatefile)
        {

            #region $取得 Delay Update Record$
            if (!CheckInternetConnectState())
            {
                ShowMessage("偵測到您似乎尚未連線到網際網路，請先確認您的網路狀\n\n態是否可連線到網際網路。");
                return false;
            }

            string webFileUrl = "http://" + m_szUpdateURL + "/DelayUpdateRecordLogs/";
            string buildDate = RegisterInfo.GetBuildDate();
            // Only the part of the build date before the first space names the server folder, so
            // "A B" becomes folder "A"; a value without a space is used whole.
            if (buildDate.IndexOf(" ") >= 0)
            {
                webFileUrl += buildDate.Substring(0, buildDate.IndexOf(" "));
            }
            else
            {
                webFileUrl += buildDate;
            }


            // A DelayUpdateRecord.txt on the server, or a missing UpdateRecord.txt, both mean
            // there is nothing newer for this build.
            if (CheckURLFileExist(webFileUrl + "/DelayUpdateRecord.txt"))
            {
                ShowMessage("您的版本為" + RegisterInfo.GetBuildDate() + "， \n\n已是「線上更新」服務之最新版本，請過些日子再試試！");
                return false;
            }
            else if (!CheckURLFileExist(webFileUrl + "/UpdateRecord.txt"))
            {
                ShowMessage("您的版本為" + RegisterInfo.GetBuildDate() + "， \n\n已是「線上更新」服務之最新版本，請過些日子再試試！");
                return false;
            }

            string localUpdateFile = Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log");
            // The backup name carries a 16-digit timestamp down to hundredths of a second, so
            // repeated runs keep earlier backups.
            string localBackUpFile = Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord." + DateTime.Now.ToString("yyyyMMddHHmmssff"));
            // The old log must be out of the way before the download writes to the same path.
            if (!RenameFile(localUpdateFile, localBackUpFile))
            {
                ShowMessage("請您先手動刪除下列檔案 : \n\n" + localUpdateFile);
                return false;
            }

            if (!DownloadURLFile(webFileUrl + "/UpdateRecord.txt", localUpdateFile))
            {
                ShowMessage("無法下載您版本 : " + RegisterInfo.GetBuildDate() + " 的更新資訊，請您稍後再試。");
                return false;
            }
            #endregion

            #region $刪除$
            // Removing the marker keeps this delay path from running again on the next start.
            if (!DeleteFile(delayUpdatefile))
            {
                ShowMessage("稍後請您手動刪除下列檔案 : \n\n" + delayUpdatefile);
                return false;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Returns true when the source does not exist, because there is then nothing to move.
        /// </summary>
        private bool RenameFile(string sourceFile, string renameFile)
        {
            try
            {
                if (System.IO.File.Exists(sourceFile))
                {
                    // After the move, the source must be gone and the target present; otherwise
                    // the thrown exception becomes a false return.
                    System.IO.File.Move(sourceFile, renameFile);
                    //檢查
                    if (System.IO.File.Exists(sourceFile) || !System.IO.File.Exists(renameFile))
                    {
                        throw (new Exception());
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the file is already absent; false means it could not be removed.
        /// </summary>
        private bool DeleteFile(string deleteFile)
        {
            try
            {
                if (System.IO.File.Exists(deleteFile))
                {
                    System.IO.File.Delete(deleteFile);
                    //檢查
                    if (System.IO.File.Exists(deleteFile))
                    {
                        throw (new Exception());
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private bool DownloadURLFile(string urlFile, string saveFile)
        {
            try
            {

                // Copies in 256-byte chunks: a 600-byte file reads 256, 256 and 88 bytes, and the
                // final read of 0 ends the loop after a zero-length write.
                int bufferSize = 256;
                int readSize = 0;
                Byte[] buffer = new Byte[bufferSize];

                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    using (Stream dataread = client.OpenRead(urlFile))
                    {
                        using (FileStream fs = new FileStream(saveFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            do
                            {
                                readSize = dataread.Read(buffer, 0, bufferSize);
                                fs.Write(buffer, 0, readSize);
                            } while (readSize > 0);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Treats any response as proof that the file exists. GetResponse throws on error statuses
        /// and on network failures, and both cases return false.
        /// </summary>
        private bool CheckURLFileExist(string urlFile)
        {
            System.Net.WebRequest request = null;
            System.Net.WebResponse response = null;
            try
            {
                request = System.Net.WebRequest.Create(urlFile);
                response = request.GetResponse();
                return true;
            }
            catch { }
            finally
            {
                if (response != null) response.Close();
                response = null;
                request = null;
            }
            return false;
        }
        #endregion

        #region $For First Time Update Run$

        /// <summary>
        /// The presence of the delay-record file alone selects the delay-update path in Form1_Load.
        /// </summary>
        private bool CheckFirstTimeLocalFile(string delayUpdatefile)
        {
            if (System.IO.File.Exists(delayUpdatefile))
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Silent mode suppresses all message boxes, so failures in that mode only close the form.
        /// </summary>
        private void ShowMessage(string message)
        {
            if (Program.m_IsSilentMode == false)
            {
                MessageBox.Show(this, message, "自然輸入9");
            }
        }

        /// <summary>
        /// In silent mode the form stays open only when the period check has not run yet and the
        /// server reports a newer version. Otherwise it closes. Outside silent mode it only shows
        /// instructions and waits for the button.
        /// </summary>
        private void UpdateCheck()
        {
            if (Program.m_IsSilentMode == true)
            {
                Go9Util.LiveUpdate update = new Go9Util.LiveUpdate();

                if (update.HasDoneLiveUpdateCheckPeriod())
                {
                    Close();
                }
                else if (isHaveNewVersion())
                {
                    listBox1.Items.Add("檢查到伺服器有新的內容可供更新...");
                    listBox1.Items.Add("按下「更新」按鈕可開始進行更新");
                }
                else
                {
                    Close();
                }

            }
            else
            {
                listBox1.Items.Add("請將您的電腦連上網際網路，按下「更新」按鈕，即可啟");
                listBox1.Items.Add("動線上更新程式，讓您的自然輸入9隨時保持最新版！");
            }
        }

        public bool isHaveNewVersion()
        {
            // This local variable hides the shared field, so a version check never disturbs the
            // result that btUpdate_Click waits on.
            string szResult = "";
            try
            {
                djPU = new DJProductUpdateComClass();
                djPU.ProductID = m_szProductID;
                djPU.UpdateRecordFile = Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log");
                djPU.UpdateURL = m_szUpdateURL;
                szResult = djPU.CheckNewest;
            }
            catch (Exception ex)
            {
                // A COM failure is logged and leaves the result empty, which reads as no new
                // version.
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.Form1_Load.ProductUpdateCOM.DJProductUpdateCom", ex);
            }

            // Only the exact code "_HAVENEWEST" counts as a newer version.
            if (szResult == "_HAVENEWEST")
                return true;
            else
                return false;
        }
        private void btUpdate_Click(object sender, EventArgs e)
        {
            Go9Util.IniFileController iniProduct = new IniFileController(Path.Combine(Application.StartupPath, "Product.ini"));
            // UpdateFinish must parse as an integer. The success paths below write 0, so a later
            // click is refused while it stays 0.
            int UpdateFinish = int.Parse(iniProduct.IniReadValue("Product", "UpdateFinish"));
            if (UpdateFinish == 0)
            {
                listBox1.Items.Add("您上次的更新尚未完成，請先重新開機完成之前的更新。");
                listBox1.SelectedIndex = listBox1.Items.Count - 1;
                return;
            }
            #region <CheckConnect>
            if (!CheckInternetConnectState())
            {
                listBox1.Items.Add("偵測到您似乎尚未連線到網際網路，請先確認您的網路狀");
                listBox1.Items.Add("態是否可連線到網際網路。");
                listBox1.SelectedIndex = listBox1.Items.Count - 1;
                return;
            }
            #endregion

            #region <Backup UpdateRecord.log>
            // The .bak copy is what Restore and btClose_Click rely on to undo a failed or
            // cancelled update.
            Backup();
            #endregion

            btUpdate.Enabled = false;
            listBox1.Items.Add("與伺服器連線更新中，請稍候...");
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            #region <RunProgressBar>
            RunProgressBar();
            #endregion
            // Emptying the shared field arms the wait loop below; any non-empty value written by
            // the worker or the timer ends it.
            szResult = "";

            #region <CreateThreadTimer>
            // The timer is started before the worker, so a worker that never returns is still cut
            // off after 25 minutes.
            CreateTimer();
            m_UpdateProcess = new System.Threading.Thread(UpdateProcess);
            m_UpdateProcess.Start();
            // Pumping messages keeps the dialog responsive, including the cancel button, while
            // this handler waits.
            while (szResult == "")
            {
                System.Windows.Forms.Application.DoEvents();
            }
            aTimer.Stop();
            #endregion

            switch (szResult)
            {
                // "_OK" and "_REBOOT" share the same steps, except that only "_OK" adds a
                // completion line. Both delete the .bak file, so Restore can no longer undo the
                // update.
                case "_OK":
                    this.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    listBox1.Items.Add("更新完成。");
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                    if (Go9Util.Go9.CheckIME_Preload() == true)
                    {
                        Go9Util.Go9.ChangeIME_Preload();
                    }
                    iniProduct = new IniFileController(Path.Combine(Application.StartupPath, "Product.ini"));
                    iniProduct.IniWriteValue("Product", "UpdateFinish", "0");
                    System.IO.File.Delete(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak"));
                    ShowRebootPrompt();
                    Close();
                    break;

                case "_REBOOT":
                    this.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    if (Go9Util.Go9.CheckIME_Preload() == true)
                    {
                        Go9Util.Go9.ChangeIME_Preload();
                    }
                    iniProduct = new IniFileController(Path.Combine(Application.StartupPath, "Product.ini"));
                    iniProduct.IniWriteValue("Product", "UpdateFinish", "0");
                    System.IO.File.Delete(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak"));
                    ShowRebootPrompt();
                    Close();
                    break;

                // No update was needed, so the backup is moved back and the button becomes a plain
                // close.
                case "_NONE":
                    this.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    listBox1.Items.Add("已經是最新版本，不需要更新。");
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                    btClose.Text = "關閉";
                    Restore();
                    btUpdate.Enabled = false;
                    break;

                // Timeout, connection failure and any other code, including "_ERROR" from the
                // worker, restore the backup and clear the result. The update button stays
                // disabled.
                case "_TIMEOUT":
                    this.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    listBox1.Items.Add("與伺服器連線逾時，請稍後再試。");
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                    Restore();
                    btUpdate.Enabled = false;
                    szResult = "";
                    break;

                case "_CONNECT_FAIL":
                    this.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    listBox1.Items.Add("與伺服器連線失敗，請確認網路是否連線。");
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                    Restore();
                    btUpdate.Enabled = false;
                    szResult = "";
                    break;

                default:
                    this.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    listBox1.Items.Add("發生未預期的錯誤，請稍後再試。");
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                    Restore();
                    btUpdate.Enabled = false;
                    szResult = "";
                    break;
            }
        }

        private bool CheckInternetConnectState()
        {
            uint dwFlag = 0;
            return InternetGetConnectedState(ref dwFlag, 0);
        }

        /// <summary>
        /// Runs on the worker thread and blocks in the COM CheckProduct call, whose return string
        /// becomes the shared result code.
        /// </summary>
        private void UpdateProcess()
        {
            try
            {
                // A fresh COM object is built here, so settings from an earlier version check do
                // not carry over.
                djPU = null;
                djPU = new DJProductUpdateComClass();
                djPU.InstallPath = m_InstallDir;
                djPU.ProductID = m_szProductID;
                djPU.LocalMachine = 1;
                djPU.TempDir = Path.Combine(m_InstallDir, "TempDir");
                djPU.UpdateRecordFile = Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log");
                djPU.UpdateURL = m_szUpdateURL;
                szResult = djPU.CheckProduct;
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.UpdateProcess", ex);
                // A timeout aborts this thread and reports itself; any other failure ends the wait.
                if (!(ex is System.Threading.ThreadAbortException))
                    szResult = "_ERROR";
            }
        }

        private void RunProgressBar()
        {
            progressBar1.Style = ProgressBarStyle.Marquee;
        }

        private void CreateTimer()
        {
            try
            {
                aTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimeOutCheck);
                // 25 × 60 × 1000 = 1,500,000 ms, so the timeout fires after 25 minutes.
                aTimer.Interval = 25 * 60 * 1000;  //timer 的時間間隔, 所以前面需要毫秒(ms)的單位
                aTimer.Enabled = true;//啟動事件
                aTimer.Start();
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.CreateTimer", ex);
            }
        }

        /// <summary>
        /// Runs on a timer thread, not the UI thread. It stops the timer first so it fires only
        /// once, then aborts the worker before setting "_TIMEOUT".
        /// </summary>
        private void TimeOutCheck(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                aTimer.Stop();
                m_UpdateProcess.Abort();
                szResult = "_TIMEOUT";
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.TimeOutCheck", ex);
            }
        }

        private void ShowUpdateResult()
        {
        }

        /// <summary>
        /// A Yes answer restarts the machine at once; any other answer just returns, and the caller
        /// then closes the form.
        /// </summary>
        private void ShowRebootPrompt()
        {
            try
            {
                using (RebootPromptDlg cFrm = new RebootPromptDlg())
                {
                    if (DialogResult.Yes == cFrm.ShowDialog())
                    {
                        Go9.RebootNow();
                    }
                }
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.TimeOutCheck", ex);
            }
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            // The flag is set in this process's environment before anything else, whatever state
            // the update is in.
            Environment.SetEnvironmentVariable("GOING9_UPDATE_CANCEL", "1");
            // A .bak file exists only between Backup and a successful finish, so this marks a run
            // that must be cancelled and rolled back.
            if (System.IO.File.Exists(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak")) == true)
            {
                if (djPU != null)
                    djPU.Cancel = "1";
                Restore();
            }
            Close();
        }

        /// <summary>
        /// Every close path, including Close calls made from other methods, ends here and exits the
        /// process with code 0 after aborting any running worker.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (m_UpdateProcess != null)
                {
                    m_UpdateProcess.Abort();
                    m_UpdateProcess = null;
                }
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.FormClosing", ex);
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Any older .bak file is deleted first, because File.Copy does not overwrite an existing
        /// target.
        /// </summary>
        private void Backup()
        {
            try
            {
                if (System.IO.File.Exists(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak")) == true)
                {
                    System.IO.File.Delete(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak"));
                }
                System.IO.File.Copy(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log"),
                    Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak"));
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.備份 更新記錄檔", ex);
            }
        }

        /// <summary>
        /// Puts the backed-up log back in place and then removes RunOnce entries left by this
        /// update attempt. A missing .bak makes Move throw, which skips the registry cleanup and is
        /// logged by the outer catch.
        /// </summary>
        private void Restore()
        {
            try
            {
                if (System.IO.File.Exists(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log")) == true)
                {
                    System.IO.File.Delete(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log"));
                }
                System.IO.File.Move(Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log.bak"),
                    Path.Combine(m_InstallDir, "UpdateFile\\UpdateRecord.log"));
                //刪掉本次登錄的RunOnce項目 (2008/8/8)
                try
                {
                    RegistryKey lmachine = Registry.LocalMachine;
                    RegistryKey runonce = lmachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
                    // The key is created when it is missing and then opened again. If it still
                    // cannot be opened for writing, the form is closed.
                    if (runonce == null)
                    {
                        lmachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce");
                        runonce = lmachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
                    }
                    if (runonce == null)
                    {
                        Close();
                        return;
                    }
                    string[] keys = runonce.GetValueNames();
                    if (keys.Length > 0)
                    {
                        #region 刪除RunOnce
                        for (int i = 0; i < keys.Length; i++)
                        {
                            // Only values whose data contains the marker text are deleted; other
                            // RunOnce entries are left alone.
                            string contents = runonce.GetValue(keys[i], "").ToString();
                            if (contents.Contains("Going9Command"))
                            {
                                runonce.DeleteValue(keys[i]);
                            }
                        }
                        #endregion
                    }
                    runonce.Close();
                }
                catch (Exception ex)
                {
                    Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.Restore.RunOnce", ex);
                }
            }
            catch (Exception ex)
            {
                Go9Util.ErrorLogController.WriteToHiddenSysErrLog("IQUpdateGoing9.還原 更新記錄檔", ex);
            }
        }
    }
}

/*
 * Runs the updater as a user would: Machine builds a Sandbox with a registry build date, an
 * UpdateFile folder and an HTTP server whose site lists one package newer than the installed
 * build, and copies the updater's build output with the test executable into an app folder.
 * Updater starts that executable with a comma-separated list of answers plus the updater's own
 * switches, and each test then checks the printed dialogs, the UpdateFile records, the downloads
 * in TempDir, Product.ini and the registry.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Going9.Tests
{
    /// <summary>
    /// IQUpdateGoing9.exe as its user runs it, against the update server stand-in and
    /// ProductUpdateCOM's, answered by Driver in a child process on the tests' display.
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// The product ID NC91 and the dates in these names match the build date and site folders
        /// set up in Machine.
        /// </summary>
        const string Base = "NC91_20240102_Setup.exe", Package = "NC91_20240315_SkinData.exe";

        /// <summary>
        /// A Going9 of build 20240102 that was just set up, so the update record of its build is
        /// still to be fetched; the server has one new package.
        /// </summary>
        static Sandbox Machine()
        {
            var box = new Sandbox();
            box.SetValue("HKLM", Sandbox.Going9Key, "BuildDate", "20240102");
            // DelayUpdateRecord marks a fresh install whose build record has not been fetched yet;
            // UpdateRecord.log starts as "old" so tests can see whether it was replaced.
            File.WriteAllText(Path.Combine(box.InstallDir, "UpdateFile", "DelayUpdateRecord"), "");
            File.WriteAllText(Path.Combine(box.InstallDir, "UpdateFile", "UpdateRecord.log"), "old\r\n");
            string site = Path.Combine(box.Root, "site", "ProductUpdate");
            Directory.CreateDirectory(Path.Combine(site, "DelayUpdateRecordLogs", "20240102"));
            Directory.CreateDirectory(Path.Combine(site, "NC91"));
            // The record for the installed build lists only Base, while the product's record lists
            // Base and Package, so Package is the one new update.
            File.WriteAllText(Path.Combine(site, "DelayUpdateRecordLogs", "20240102", "UpdateRecord.txt"), Base + "\r\n");
            File.WriteAllText(Path.Combine(site, "NC91", "UpdateRecord.txt"), Base + "\r\n" + Package + "\r\n");
            File.WriteAllText(Path.Combine(site, "NC91", Package), "package");
            box.Serve(Path.Combine(box.Root, "site"));

            string app = Path.Combine(box.Root, "app");
            Directory.CreateDirectory(app);
            foreach (string file in Directory.GetFiles(Path.Combine(Sandbox.RepoDir, "005_IQUpdateGoing9", "bin", "Debug", "net48")))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            File.Copy(Path.Combine(Sandbox.BinDir, "Going9.Tests.exe"), Path.Combine(app, "Going9.Tests.exe"));
            // Overwrites any Product.ini that came with the build output, so every run starts from
            // the repository's copy.
            File.Copy(Path.Combine(Sandbox.RepoDir, "005_IQUpdateGoing9", "Product.ini"), Path.Combine(app, "Product.ini"), true);
            return box;
        }

        static string Updater(Sandbox box, string actions, params string[] args)
        {
            // The first argument is the list of answers, e.g. "update,no"; the rest go through to
            // the updater.
            return box.Run(Path.Combine(box.Root, "app", "Going9.Tests.exe"), new[] { actions }.Concat(args).ToArray());
        }

        /// <summary>
        /// Returns null when the file is absent, so tests can check removals with Assert.Null.
        /// </summary>
        static string UpdateFile(Sandbox box, string name)
        {
            string path = Path.Combine(box.InstallDir, "UpdateFile", name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        [Fact]
        public void FirstRun_FetchesTheBuildsUpdateRecord()
        {
            using (var box = Machine())
            {
                string output = Updater(box, "close");

                Assert.Equal(Base + "\r\n", UpdateFile(box, "UpdateRecord.log"));
                // The previous log is kept beside it under a name starting UpdateRecord.2, and the
                // DelayUpdateRecord marker is removed.
                string kept = Directory.GetFiles(Path.Combine(box.InstallDir, "UpdateFile"), "UpdateRecord.2*").Single();
                Assert.Equal("old\r\n", File.ReadAllText(kept));
                Assert.Null(UpdateFile(box, "DelayUpdateRecord"));
                Assert.Contains("list: 請將您的電腦連上網際網路，按下「更新」按鈕，即可啟 | 動線上更新程式", output);
            }
        }

        [Fact]
        public void FirstRun_OfABuildWithADelayRecordClosesAfterItsMessage()
        {
            using (var box = Machine())
            {
                // A DelayUpdateRecord.txt on the server for this build makes the first run show
                // one message and close, keeping the marker and the old log.
                File.WriteAllText(Path.Combine(box.Root, "site", "ProductUpdate", "DelayUpdateRecordLogs", "20240102", "DelayUpdateRecord.txt"), "");

                string output = Updater(box, "");

                Assert.Equal("dialog : 您的版本為20240102， \n\n已是「線上更新」服務之最新版本，請過些日子再試試！\n", output);
                Assert.NotNull(UpdateFile(box, "DelayUpdateRecord"));
                Assert.Equal("old\r\n", UpdateFile(box, "UpdateRecord.log"));
            }
        }

        [Fact]
        public void LaterRun_ShowsTheWindowAndUpdates()
        {
            using (var box = Machine())
            {
                File.Delete(Path.Combine(box.InstallDir, "UpdateFile", "DelayUpdateRecord"));
                File.WriteAllText(Path.Combine(box.InstallDir, "UpdateFile", "UpdateRecord.log"), Base + "\r\n");

                // Without the marker the updater skips the fetch and goes straight to the window,
                // where "update" downloads the package into TempDir.
                string output = Updater(box, "update,no");

                Assert.Contains("list: 請將您的電腦連上網際網路，按下「更新」按鈕，即可啟 | 動線上更新程式", output);
                Assert.Equal("package", File.ReadAllText(Path.Combine(box.TempDir, Package)));
            }
        }

        [Theory]
        [InlineData("no")]
        [InlineData("yes")]
        public void Update_DownloadsTheNewPackagesAndOffersARestart(string restart)
        {
            using (var box = Machine())
            {
                string output = Updater(box, "update," + restart);

                Assert.Equal("package", File.ReadAllText(Path.Combine(box.TempDir, Package)));
                // The downloaded package is appended to the log with Environment.NewLine, while
                // the earlier line keeps its CRLF.
                Assert.Equal(Base + "\r\n" + Package + Environment.NewLine, UpdateFile(box, "UpdateRecord.log"));
                Assert.Contains("UpdateFinish=0", File.ReadAllText(Path.Combine(box.Root, "app", "Product.ini")));
                Assert.Null(UpdateFile(box, "UpdateRecord.log.bak"));
                Assert.Contains("dialog RebootPromptDlg: 更新完成", output);
                // Only a "yes" to the restart prompt runs shutdown.exe.
                Assert.Equal(restart == "yes", output.Contains("shutdown.exe -r -t 0"));
            }
        }

        [Fact]
        public void Update_StopsWhileTheLastUpdateIsUnfinished()
        {
            using (var box = Machine())
            {
                // UpdateFinish=0 means the last update still waits for a restart, so the updater
                // refuses and downloads nothing.
                File.WriteAllText(Path.Combine(box.Root, "app", "Product.ini"), "[Product]\r\nID=NC91\r\nUpdateFinish=0\r\n");

                string output = Updater(box, "update,close");

                Assert.Contains("| 您上次的更新尚未完成，請先重新開機完成之前的更新。", output);
                Assert.False(File.Exists(Path.Combine(box.TempDir, Package)));
            }
        }

        [Fact]
        public void Update_ThatCannotReachTheProductRestoresTheRecord()
        {
            using (var box = Machine())
            {
                // Without the product folder the product's record cannot be fetched; the log is
                // restored from its backup, which is then removed.
                Directory.Delete(Path.Combine(box.Root, "site", "ProductUpdate", "NC91"), true);

                string output = Updater(box, "update,close");

                Assert.Contains("| 與伺服器連線失敗，請確認網路是否連線。", output);
                Assert.Equal(Base + "\r\n", UpdateFile(box, "UpdateRecord.log"));
                Assert.Null(UpdateFile(box, "UpdateRecord.log.bak"));
            }
        }

        [Fact]
        public void Update_WhoseComponentFailsReportsAnErrorAndRestoresTheRecord()
        {
            using (var box = Machine())
            {
                // Replacing TempDir with a plain file makes saving the download fail, which ends
                // in the general error message and the same restore of the log.
                Directory.Delete(box.TempDir);
                File.WriteAllText(box.TempDir, "not a folder");

                string output = Updater(box, "update,close");

                Assert.Contains("| 發生未預期的錯誤，請稍後再試。", output);
                Assert.Equal(Base + "\r\n", UpdateFile(box, "UpdateRecord.log"));
                Assert.Null(UpdateFile(box, "UpdateRecord.log.bak"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Note_ShowsTheNewVersionOnlyWhenThereIsOne(bool news)
        {
            using (var box = Machine())
            {
                if (!news)
                    File.WriteAllText(Path.Combine(box.InstallDir, "UpdateFile", "UpdateRecord.log"), Base + "\r\n" + Package + "\r\n");

                string output = Updater(box, "", "/note");

                Assert.Equal(news ? "dialog NoteUpdateVersion: 自然輸入9有新的版本可供更新，\n請執行「線上更新」取得最新版本。\n" : "", output);
            }
        }

        [Fact]
        public void Silent_ShowsNoMessageAndChecksOnceAPeriod()
        {
            using (var box = Machine())
            {
                File.WriteAllText(Path.Combine(box.Root, "site", "ProductUpdate", "DelayUpdateRecordLogs", "20240102", "DelayUpdateRecord.txt"), "");
                // In silent mode even the delay message of a fresh install is not shown.
                Assert.Equal("", Updater(box, "", "/silent"));
            }
            using (var box = Machine())
            {
                const string Key = @"SOFTWARE\VELRATO Technology\Going9";
                box.SetValue("HKCU", Key, "LastLiveUpdateCheck", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
                // A check one day ago is too recent, so nothing happens.
                Assert.Equal("", Updater(box, "", "/silent"));

                // A check eight days ago is old enough: the updater checks again, shows its window
                // and stores today's date as the last check.
                box.SetValue("HKCU", Key, "LastLiveUpdateCheck", DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd HH:mm:ss"));
                File.WriteAllText(Path.Combine(box.InstallDir, "UpdateFile", "DelayUpdateRecord"), "");
                string output = Updater(box, "close", "/silent");

                Assert.Contains("list: 檢查到伺服器有新的內容可供更新... | 按下「更新」按鈕可開始進行更新", output);
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), box.GetValue("HKCU", Key, "LastLiveUpdateCheck").Substring(0, 10));
            }
        }

        [Fact]
        public void Close_AfterABackupRestoresTheRecordAndDropsTheScheduledSteps()
        {
            using (var box = Machine())
            {
                File.WriteAllText(Path.Combine(box.InstallDir, "UpdateFile", "UpdateRecord.log.bak"), "backup\r\n");
                // An update step scheduled in RunOnce by the updater; the unrelated "Other" entry
                // must survive the close.
                box.SetValue("HKLM", Sandbox.RunOnceKey, "1_UDRelateDll", @"C:\Going9\TempDir\Going9Command.exe UpdateRelateDlls");
                box.SetValue("HKLM", Sandbox.RunOnceKey, "Other", "other.exe");

                Updater(box, "close");

                // Closing restores the log from UpdateRecord.log.bak, deletes the backup and
                // removes only the updater's RunOnce entry.
                Assert.Equal("backup\r\n", UpdateFile(box, "UpdateRecord.log"));
                Assert.Null(UpdateFile(box, "UpdateRecord.log.bak"));
                Assert.Equal(new[] { "Other" }, box.Values("HKLM", Sandbox.RunOnceKey).Keys);
            }
        }
    }
}

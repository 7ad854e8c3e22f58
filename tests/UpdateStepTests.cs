/*
 * Runs each update step of Going9Command.exe inside a Sandbox and checks its effects: the lines
 * printed by the programs in stubs/bin or by scripts on PATH, such as regsvr32.exe, GacUtil.exe
 * and ngen.exe, each of which prints its name and arguments. The tests also check the files moved
 * between TempDir, InstallDir and other folders, and Product.ini edits. Paths given to the command
 * are written with backslashes, which the Sandbox's Mono settings accept.
 */
using System.IO;
using Xunit;

namespace Going9.Tests
{
    /// <summary>
    /// Going9Command's update steps, with the stand-ins of stubs/ for Windows' programs and APIs.
    /// </summary>
    public class UpdateStepTests
    {
        /// <summary>
        /// Copies a program from stubs/bin into folder, creating it, for the steps that look for
        /// the program in that place.
        /// </summary>
        static string Stub(Sandbox box, string name, string folder)
        {
            string path = Path.Combine(folder, name);
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Sandbox.RepoDir, "stubs", "bin", name), path);
            return path;
        }

        [Fact]
        public void UpdateFinishAndSetBuildDate_MarkProductIni()
        {
            using (var box = new Sandbox())
            {
                string ini = Path.Combine(box.InstallDir, "UpdateFile", "Product.ini");
                File.WriteAllText(ini, "[Product]\r\nID=NC91\r\nupdatefinish = 0\r\n\r\n[Other]\r\nUpdateFinish=7\r\n");

                // Only the [Product] section's UpdateFinish line is rewritten, whatever its case
                // or spacing; the key of the same name under [Other] stays 7.
                box.Command("UpdateFinish");
                Assert.Equal("[Product]\r\nID=NC91\r\nUpdateFinish=1\r\n\r\n[Other]\r\nUpdateFinish=7\r\n", File.ReadAllText(ini));

                File.WriteAllText(ini, "[Product]\r\nID=NC91\r\n");
                // With no UpdateFinish line in [Product], the step appends UpdateFinish=1 to it.
                box.Command("SetBuildDate", "20240102");
                Assert.Equal("[Product]\r\nID=NC91\r\nUpdateFinish=1\r\n", File.ReadAllText(ini));
            }
        }

        [Fact]
        public void RegisterCOMDlls_RunRegsvr32()
        {
            using (var box = new Sandbox())
            {
                // A backslash path under InstallDir, resolved through the Sandbox's Mono file
                // settings.
                string dll = box.InstallDir + @"\Reg\DJRegisterDP.dll";
                Directory.CreateDirectory(Path.Combine(box.InstallDir, "Reg"));
                File.WriteAllText(dll, "old");
                File.WriteAllText(Path.Combine(box.TempDir, "DJRegisterDP.dll"), "new");

                // Registering uses /s and unregistering /s/u, each printed once by the
                // regsvr32.exe on PATH.
                Assert.Equal("regsvr32.exe /s " + dll + "\n", box.Command("RegCOMDll", dll));
                Assert.Equal("regsvr32.exe /s/u " + dll + "\n", box.Command("UnRegCOMDll", dll));

                // Unregisters the old file, replaces it with TempDir's copy, which is removed from
                // TempDir, and registers the new one.
                string output = box.Command("UpdateCOMDll", dll);
                Assert.Contains("regsvr32.exe /s/u " + dll + "\n", output);
                Assert.Contains("regsvr32.exe /s " + dll + "\n", output);
                Assert.Equal("new", File.ReadAllText(dll));
                Assert.False(File.Exists(Path.Combine(box.TempDir, "DJRegisterDP.dll")));

                // A missing DLL runs no regsvr32 at all.
                Assert.Equal("", box.Command("RegCOMDll", box.InstallDir + @"\Reg\missing.dll"));

                // Each regsvr32 is waited for, so a slow one still unregisters the file it replaces.
                string slow = box.Script(Path.Combine(box.Root, "slow", "regsvr32.exe"), @"sleep 1; echo ""$1 $(cat ""$(echo ""$2"" | tr '\\' /)"")""");
                box.Env["PATH"] = Path.GetDirectoryName(slow) + ":" + box.Env["PATH"];
                File.WriteAllText(Path.Combine(box.TempDir, "DJRegisterDP.dll"), "newer");
                // The unregister sees "new", the file left by the earlier update, and the register
                // sees "newer", so the copy happened only after the slow unregister had finished.
                Assert.Equal("/s/u new\n/s newer\n", box.Command("UpdateCOMDll", dll));
            }
        }

        [Fact]
        public void UpdateGacDll_ReplacesTheAssemblyBetweenUninstallAndInstall()
        {
            using (var box = new Sandbox())
            {
                Stub(box, "GacUtil.exe", box.InstallDir);
                string dll = box.InstallDir + @"\GOForms.dll";
                File.WriteAllText(dll, "old");
                File.WriteAllText(Path.Combine(box.TempDir, "GOForms.dll"), "new");

                string output = box.Command("UpdateGacDll", dll);

                // Uninstall runs first, then the file is replaced from TempDir, then it is
                // installed.
                Assert.Equal("GacUtil.exe uninstall " + dll + "\nGacUtil.exe install " + dll + "\n", output);
                Assert.Equal("new", File.ReadAllText(dll));
            }
        }

        [Fact]
        public void UpdateRelateDlls_MovesTheImeFilesThenInstallsTheAssemblies()
        {
            using (var box = new Sandbox())
            {
                Stub(box, "GacUtil.exe", box.InstallDir);
                // A script that reports its working folder, showing that RelateDlls.exe runs
                // inside TempDir.
                box.Script(Path.Combine(box.TempDir, "RelateDlls.exe"));

                // Without going9.ime the first move fails: nothing is installed.
                string output = box.Command("UpdateRelateDlls");
                Assert.Equal("ran RelateDlls.exe in " + box.TempDir + "\n", output);
                Assert.True(File.Exists(Path.Combine(box.TempDir, "RelateDlls.exe")));

                File.WriteAllText(Path.Combine(box.TempDir, "going9.ime"), "ime");
                File.WriteAllText(Path.Combine(box.TempDir, "OVIMEUIManaged.dll"), "ui");
                try
                {
                    output = box.Command("UpdateRelateDlls");
                    // The moved IME files show up at the file system root in this sandbox, which
                    // is why the finally block removes them there.
                    Assert.Equal("ime", File.ReadAllText("/going9.ime"));
                    Assert.Equal("ui", File.ReadAllText("/OVIMEUIManaged.dll"));
                    // The four assemblies installed from InstallDir once the moves succeed.
                    foreach (string dll in new[] { "GOForms.dll", "GetCharMapCode.dll", "System.Data.SQLite.dll", "Go9Util.dll" })
                        Assert.Contains("GacUtil.exe install " + box.InstallDir + @"\" + dll, output);
                    Assert.False(File.Exists(Path.Combine(box.TempDir, "RelateDlls.exe")));
                }
                finally
                {
                    File.Delete("/going9.ime");
                    File.Delete("/OVIMEUIManaged.dll");
                }
            }
        }

        [Fact]
        public void UpdateRelateData_ReplacesTheCOMDllsAroundTheDataSetupAndAddsTheShortcut()
        {
            using (var box = new Sandbox())
            {
                Stub(box, "GacUtil.exe", box.InstallDir);
                Directory.CreateDirectory(Path.Combine(box.InstallDir, "Reg"));
                File.WriteAllText(Path.Combine(box.InstallDir, "Reg", "DJRegisterDP.dll"), "");
                box.Script(Path.Combine(box.TempDir, "RelateData.exe"));
                box.Script(Path.Combine(box.InstallDir, "Go9Util.exe"), "echo \"Go9Util.exe $*\"");
                box.Script(Path.Combine(box.InstallDir, "Go9ManualAddIme.exe"), "echo \"Go9ManualAddIme.exe $*\"");
                // ProgramData and PUBLIC locate the Start menu and desktop folders where the step
                // copies its shortcut.
                box.Env["ProgramData"] = Path.Combine(box.Root, "ProgramData");
                box.Env["PUBLIC"] = Path.Combine(box.Root, "Public");
                string programs = Path.Combine(box.Root, "ProgramData", "Microsoft", "Windows", "Start Menu", "Programs", "自然輸入9專業版");
                Directory.CreateDirectory(programs);
                Directory.CreateDirectory(Path.Combine(box.Root, "Public", "Desktop"));
                File.WriteAllText(Path.Combine(box.TempDir, "自然輸入9啟動設定.lnk"), "lnk");

                string output = box.Command("UpdateRelateData");

                string dll = box.InstallDir + @"\Reg\DJRegisterDP.dll";
                // The COM DLL is unregistered before RelateData.exe, moved to InstallDir, runs
                // there.
                Assert.True(output.IndexOf("regsvr32.exe /s/u " + dll) < output.IndexOf("ran RelateData.exe in " + box.InstallDir));
                // The assembly under Reg is installed before the COM DLL is registered again.
                Assert.True(output.IndexOf("GacUtil.exe install " + box.InstallDir + @"\Reg\IQLIB_CS_SECURITY_VS2005.dll") < output.IndexOf("regsvr32.exe /s " + dll));
                Assert.Contains("Go9Util.exe /sethotkey /s", output);
                Assert.Contains("Go9ManualAddIme.exe /ReorderOnly", output);
                Assert.False(File.Exists(Path.Combine(box.InstallDir, "RelateData.exe")));
                Assert.True(File.Exists(Path.Combine(programs, "自然輸入9啟動設定.lnk")));
            }
        }

        [Theory]
        [InlineData("UpdateSkinData", "SkinData.exe")]
        [InlineData("UpdateSpecialPatch", "SpecialPatch.exe")]
        public void UpdateStep_MovesRunsAndDeletesItsSetup(string command, string setup)
        {
            using (var box = new Sandbox())
            {
                // The step also calls GacUtil.exe from InstallDir, so it is placed there.
                Stub(box, "GacUtil.exe", box.InstallDir);
                box.Script(Path.Combine(box.TempDir, setup));

                // The setup is moved from TempDir to InstallDir, run there, and then deleted from
                // both folders.
                Assert.Contains("ran " + setup + " in " + box.InstallDir, box.Command(command));
                Assert.False(File.Exists(Path.Combine(box.TempDir, setup)));
                Assert.False(File.Exists(Path.Combine(box.InstallDir, setup)));
            }
        }

        [Fact]
        public void UpdateRelateSystem_RunsAndDeletesTheSystemSetup()
        {
            using (var box = new Sandbox())
            {
                // The step runs SystemDir.exe from the file system root in this sandbox, so the
                // script is written there and removed in finally.
                box.Script("/SystemDir.exe");
                try
                {
                    Assert.Contains("ran SystemDir.exe", box.Command("UpdateRelateSystem"));
                    Assert.False(File.Exists("/SystemDir.exe"));
                }
                finally
                {
                    File.Delete("/SystemDir.exe");
                }
            }
        }

        [Fact]
        public void NgenGoForms_RunsNgenOnlyWhereItIs()
        {
            using (var box = new Sandbox())
            {
                // Without ngen.exe in the framework folder under windir, nothing runs.
                Assert.Equal("", box.Command("NgenGoForms"));

                Stub(box, "ngen.exe", Path.Combine(box.WinDir, "Microsoft.NET", "Framework", "v2.0.50727"));
                Assert.Equal("ngen.exe install " + box.InstallDir + @"\GOForms.dll" + "\n", box.Command("NgenGoForms"));
                Assert.Equal("ngen.exe uninstall " + box.InstallDir + @"\GOForms.dll" + "\n", box.Command("UnNgenGoForms"));
            }
        }

        [Theory]
        [InlineData(true, true, "自然輸入9專業版", "自然輸入9啟動設定.lnk")]
        [InlineData(false, true, "Going Input 9 Professional", "Going9 Quick Start.lnk")]
        [InlineData(false, false, null, null)]
        public void AddShortcut_CopiesTheQuickStartToTheStartMenuAndDesktop(bool chinese, bool english, string folder, string shortcut)
        {
            using (var box = new Sandbox())
            {
                box.Env["ProgramData"] = Path.Combine(box.Root, "ProgramData");
                box.Env["PUBLIC"] = Path.Combine(box.Root, "Public");
                string programs = Path.Combine(box.Root, "ProgramData", "Microsoft", "Windows", "Start Menu", "Programs");
                string desktop = Path.Combine(box.Root, "Public", "Desktop");
                Directory.CreateDirectory(desktop);
                if (chinese)
                    Directory.CreateDirectory(Path.Combine(programs, "自然輸入9專業版"));
                if (english)
                    Directory.CreateDirectory(Path.Combine(programs, "Going Input 9 Professional"));
                File.WriteAllText(Path.Combine(box.TempDir, "自然輸入9啟動設定.lnk"), "cht");
                File.WriteAllText(Path.Combine(box.TempDir, "Going9 Quick Start.lnk"), "eng");

                box.Command("AddShortcut");

                if (folder == null)
                {
                    // With neither folder present, both shortcuts stay in TempDir and none reaches
                    // the desktop.
                    Assert.Equal(2, Directory.GetFiles(box.TempDir).Length);
                    Assert.Empty(Directory.GetFiles(desktop));
                    return;
                }
                Assert.True(File.Exists(Path.Combine(programs, folder, shortcut)));
                // Only the chosen shortcut goes to the desktop, and both are gone from TempDir
                // afterwards.
                Assert.Equal(new[] { Path.Combine(desktop, shortcut) }, Directory.GetFiles(desktop));
                Assert.Empty(Directory.GetFiles(box.TempDir));
            }
        }
    }
}

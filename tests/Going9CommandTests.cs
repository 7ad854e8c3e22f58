/*
 * Tests that run Going9Command.exe the way its users do, each inside a fresh Sandbox that holds
 * its own registry, folders and environment. The tests write registry values and script files into
 * the box, run one command, then check its output and the values and files it leaves behind. A
 * scripted executable reports itself in the output as "ran <name> in <folder>", so a test can tell
 * whether a command started it and from which folder. There are tests for the IME preload order,
 * for Run's named folders, for file moves and deletes, for scheduled RunOnce steps and for the
 * build date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Going9.Tests
{
    /// <summary>Going9Command.exe run as its users run it, on a registry and folders made here.</summary>
    public class Going9CommandTests
    {
        /// <summary>
        /// Each layout is a subkey here, and its "Ime File" value names the IME behind it.
        /// </summary>
        const string LayoutsKey = @"System\ControlSet001\Control\Keyboard Layouts\";
        /// <summary>
        /// The preload list is kept as numbered values "1", "2" and so on, and that numbering is
        /// its order.
        /// </summary>
        const string Preload = @"Keyboard Layout\Preload";

        /// <summary>
        /// Registers two IME layouts, of which only E0210404 points at GOING9.IME. It puts
        /// defaultFirst in the .DEFAULT user's slot 1 and numbers the current user's layouts from
        /// 1. It also scripts IQIMECheck.exe in the install folder, so running the check shows up
        /// in the output.
        /// </summary>
        static Sandbox PreloadMachine(string defaultFirst, params string[] userLayouts)
        {
            var box = new Sandbox();
            box.SetValue("HKLM", LayoutsKey + "E0210404", "Ime File", "GOING9.IME");
            box.SetValue("HKLM", LayoutsKey + "E0220404", "Ime File", "OTHER.IME");
            box.SetValue("HKU", @".DEFAULT\" + Preload, "1", defaultFirst);
            for (int i = 0; i < userLayouts.Length; i++)
                box.SetValue("HKCU", Preload, (i + 1).ToString(), userLayouts[i]);
            box.Script(Path.Combine(box.InstallDir, "IQIMECheck.exe"));
            return box;
        }

        /// <summary>
        /// Both cases start with the Going9 layout first and end with the .DEFAULT first layout on
        /// top. In the first case that layout is already in the list, so the first two entries
        /// swap. In the second case it is missing, so the list grows from two entries to three and
        /// the Going9 layout moves to the end.
        /// </summary>
        [Theory]
        [InlineData(new[] { "E0210404", "00000409", "00000404" }, new[] { "00000409", "E0210404", "00000404" })]
        [InlineData(new[] { "E0210404", "00000404" }, new[] { "00000409", "00000404", "E0210404" })]
        public void DetectIME_PutsTheDefaultLayoutFirstAndRunsTheCheck(string[] before, string[] after)
        {
            using (var box = PreloadMachine("00000409", before))
            {
                string output = box.Command("DetectIME");

                var values = box.Values("HKCU", Preload);
                Assert.Equal(after.Length, values.Count);
                for (int i = 0; i < after.Length; i++)
                    Assert.Equal(after[i], values[(i + 1).ToString()]);
                Assert.Contains("ran IQIMECheck.exe in " + box.InstallDir, output);
            }
        }

        /// <summary>
        /// A plain layout or a different IME in slot 1 leaves the list as it is and the check is
        /// not run.
        /// </summary>
        [Theory]
        [InlineData("00000404")]
        [InlineData("E0220404")]
        public void DetectIME_LeavesOtherFirstLayoutsAlone(string first)
        {
            using (var box = PreloadMachine("00000409", first, "E0210404"))
            {
                string output = box.Command("DetectIME");

                Assert.Equal(first, box.GetValue("HKCU", Preload, "1"));
                Assert.Equal("E0210404", box.GetValue("HKCU", Preload, "2"));
                Assert.DoesNotContain("IQIMECheck", output);
            }
        }

        [Fact]
        public void Run_StartsTheFileInTheNamedFolder()
        {
            using (var box = new Sandbox())
            {
                // The file is scripted at the file-system root, where this test expects SystemDir
                // to resolve. A unique name keeps separate runs apart, and the finally block
                // deletes the file because it is not written by path under the box.
                string systemFile = "/going9-test-" + Guid.NewGuid().ToString("N") + ".exe";
                box.Script(Path.Combine(box.InstallDir, "a.exe"));
                box.Script(Path.Combine(box.TempDir, "b.exe"));
                box.Script(Path.Combine(box.WinDir, "c.exe"));
                box.Script(systemFile);
                try
                {
                    Assert.Contains("ran a.exe in " + box.InstallDir, box.Command("Run", "InstallDir", "a.exe"));
                    Assert.Contains("ran b.exe in " + box.TempDir, box.Command("Run", "TempDir", "b.exe"));
                    Assert.Contains("ran c.exe in " + box.WinDir, box.Command("Run", "WinDir", "c.exe"));
                    Assert.Contains("ran " + systemFile.Substring(1), box.Command("Run", "SystemDir", systemFile.Substring(1)));
                    // A folder name Run does not know and a file that does not exist both produce
                    // no output.
                    Assert.Equal("", box.Command("Run", "HomeDir", "a.exe"));
                    Assert.Equal("", box.Command("Run", "InstallDir", "missing.exe"));
                }
                finally
                {
                    File.Delete(systemFile);
                }
            }
        }

        [Fact]
        public void MoveFileAndDeleteFile()
        {
            using (var box = new Sandbox())
            {
                string source = Path.Combine(box.Root, "new.txt"), dest = Path.Combine(box.Root, "old.txt");
                File.WriteAllText(source, "new");
                File.WriteAllText(dest, "old");

                // The move replaces a destination file that already exists.
                box.Command("MoveFile", source, dest);
                Assert.False(File.Exists(source));
                Assert.Equal("new", File.ReadAllText(dest));

                // When the source is already gone, the move leaves the destination untouched.
                box.Command("MoveFile", source, dest);
                Assert.Equal("new", File.ReadAllText(dest));

                box.Command("DeleteFile", dest);
                Assert.False(File.Exists(dest));
            }
        }

        /// <summary>
        /// Each WReg command has its own RunOnce value name. The leading digit in that name is part
        /// of what the test expects.
        /// </summary>
        [Theory]
        [InlineData("WReg_UDRelateDlls", "1_UDRelateDll", "UpdateRelateDlls")]
        [InlineData("WReg_UDRelateData", "2_UDRelateData", "UpdateRelateData")]
        [InlineData("WReg_UDRelateSystem", "3_UDRelateSystem", "UpdateRelateSystem")]
        [InlineData("WReg_UDSkinData", "4_UDSkinData", "UpdateSkinData")]
        [InlineData("WReg_UDSpecialPatch", "0_UDSpecialPatch", "UpdateSpecialPatch")]
        public void WReg_SchedulesItsStepUnlessCancelled(string command, string valueName, string step)
        {
            using (var box = new Sandbox())
            {
                box.Command(command);
                var values = box.Values("HKLM", Sandbox.RunOnceKey);
                // The scheduled step runs Going9Command.exe from the install folder's TempDir, and
                // the step name is its argument. With no date argument, no build-date step is
                // written.
                Assert.Equal("\"" + box.InstallDir + @"\TempDir\Going9Command.exe"" " + step, values[valueName]);
                Assert.False(values.ContainsKey("NC9BuildDate"));

                // A date argument adds a second RunOnce value that will run SetBuildDate with that
                // date.
                box.Command(command, "20240102");
                Assert.Equal("\"" + box.InstallDir + @"\TempDir\Going9Command.exe"" SetBuildDate 20240102", box.GetValue("HKLM", Sandbox.RunOnceKey, "NC9BuildDate"));
            }
            using (var box = new Sandbox())
            {
                // When this variable is in the command's environment, no RunOnce value is written,
                // even with a date argument.
                box.Env["GOING9_UPDATE_CANCEL"] = "";
                box.Command(command, "20240102");
                Assert.Empty(box.Values("HKLM", Sandbox.RunOnceKey));
            }
        }

        [Fact]
        public void SetBuildDate_WritesTheRegistryOnlyWhereTheKeyCanBeHad()
        {
            using (var box = new Sandbox())
            {
                box.Command("SetBuildDate", "20240102");
                Assert.Equal("20240102", box.GetValue("HKLM", Sandbox.Going9Key, "BuildDate"));
            }
            using (var box = new Sandbox())
            {
                // A user without rights to HKLM: the key is missing and cannot be made.
                string vendor = Path.Combine(box.Root, "reg", "LocalMachine", "software", "velrato technology");
                // The sandbox keeps its registry as folders under Root/reg. Putting a file where
                // the vendor key's folder should be means the key can be neither found nor
                // created.
                Directory.Delete(vendor, true);
                File.WriteAllText(vendor, "");

                box.Command("SetBuildDate", "20240102");
                // The command then writes no Going9 key, and it does not create
                // UpdateFile/Product.ini either.
                Assert.False(Directory.Exists(Path.Combine(box.Root, "reg", "LocalMachine", "software", "velrato technology", "going9")));
                Assert.False(File.Exists(Path.Combine(box.InstallDir, @"UpdateFile/Product.ini")));
            }
        }
    }
}

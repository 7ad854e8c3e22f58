/*
 * Tests for the ObriVex library parts, run against real processes, the registry, the file system
 * and a WinForms message loop. They cover the user dictionary's key-and-phrase check and the
 * controller that finds and closes IME client and server processes by file name. They also cover
 * window settings saved in the registry, recursive folder copying, the loading form's close flag
 * and writing out an embedded resource. Scratch files go under m_dir.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CSharpShareCode;
using ObriVex;
using ObriVex.Library;
using Xunit;

namespace Going9.Tests
{
    public partial class ObriVexTests
    {
        [Fact]
        public void DataVerifier_AcceptsOnlyFullWidthKeysThatFitThePhrase()
        {
            // A key of two hyphen-separated parts passes with a phrase of two characters.
            Assert.True(UserDicRuleProvider.DataVerifier("ㄅㄚ-ㄍㄜ", "八哥"));

            Assert.False(UserDicRuleProvider.DataVerifier(new string('ㄅ', 30), "八"));
            // IsLengthVerifierFail is static state that holds only the result of the last call.
            // The next call, at 806, sets it back to false.
            Assert.True(UserDicRuleProvider.IsLengthVerifierFail);

            Assert.False(UserDicRuleProvider.DataVerifier("　 ", "八"));
            Assert.False(UserDicRuleProvider.IsLengthVerifierFail);
            // Keys made only of blanks, keys whose part count does not match the phrase, and keys
            // that contain a half-width letter all fail, but not as length failures.
            Assert.False(UserDicRuleProvider.DataVerifier("ㄅㄚ-ㄍㄜ", "八"));
            Assert.False(UserDicRuleProvider.DataVerifier("ㄅa", "八"));
        }

        /// <summary>
        /// Copies /bin/sleep under the given name, so the controller sees a process with that file
        /// name that stays alive for 60 seconds.
        /// </summary>
        Process StartSleeper(string name)
        {
            string path = Path.Combine(m_dir, name);
            File.Copy("/bin/sleep", path);
            return Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
        }

        [Fact]
        public void Go9ProcessController_ClosesTheImeClientsAndServers()
        {
            var controller = new Go9ProcessController();
            Process client = StartSleeper("going9.ime"), server = StartSleeper("goimeserver.exe");
            try
            {
                // The client check finds "going9.ime" when asked for "GOING9", even though the
                // case differs.
                Assert.True(controller.haveGoingClientRunning("GOING9"));
                Assert.True(controller.haveGoingServerRunning());

                // Cleaning up clients closes only the client and leaves the server running. The
                // full cleanup then closes the server as well.
                Assert.True(controller.cleanupGoingClientProcess());
                Assert.True(client.WaitForExit(5000));
                Assert.False(controller.haveGoingClientRunning());
                Assert.True(controller.haveGoingServerRunning());

                Assert.True(controller.cleanupGoingProcess());
                Assert.True(server.WaitForExit(5000));
                Assert.False(controller.haveGoingRunning());

                // A process that is already gone fails, and the rest of the list is still closed.
                Process other = StartSleeper("other");
                var list = new List<ProcessDetail> { new ProcessDetail(client.Id.ToString(), "", "going9.ime"), new ProcessDetail(other.Id.ToString(), "", "other") };
                // The first entry has already exited, so the call returns false. It still goes on
                // and kills the second process.
                Assert.False(controller.KillProcess(list));
                Assert.True(other.WaitForExit(5000));
            }
            finally
            {
                // Kills whichever sleepers an assertion left running. The "other" process is left
                // out of this cleanup.
                foreach (Process p in new[] { client, server })
                    if (!p.HasExited)
                        p.Kill();
            }
        }

        [Fact]
        public void RegistryStorage_KeepsWindowSettingsUnderGoing9()
        {
            var storage = new RegistryStorage();
            storage.SavePoint("ObriVexTest", 12, -20);
            Assert.Equal(new Point(12, -20), storage.LoadPoint("ObriVexTest", () => Point.Empty));
            Assert.Equal("-20", new RegistryStorage().LoadString("ObriVexTestY", ""));

            storage.SaveString("ObriVexTestEmpty", "");
            // A name that was never saved falls back to the factory's point. For an empty stored
            // value, LoadInteger and LoadString return their defaults.
            Assert.Equal(new Point(1, 2), storage.LoadPoint("ObriVexTestMissing", () => new Point(1, 2)));
            Assert.Equal(7, storage.LoadInteger("ObriVexTestEmpty", 7));
            Assert.Equal("default", storage.LoadString("ObriVexTestEmpty", "default"));
        }

        [Fact]
        public void DirectoryCopy_CopiesNestedFolders()
        {
            string source = Path.Combine(m_dir, "source"), target = Path.Combine(m_dir, "target");
            Directory.CreateDirectory(Path.Combine(source, "a", "b"));
            File.WriteAllText(Path.Combine(source, "top.txt"), "1");
            File.WriteAllText(Path.Combine(source, "a", "b", "deep.txt"), "2");

            // Nested folders are copied even with the last argument set to false.
            Assert.True(DirectoryCopy.CopyDirectory(source, target, false));

            Assert.Equal("1", File.ReadAllText(Path.Combine(target, "top.txt")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(target, "a", "b", "deep.txt")));
        }

        [Fact]
        public void LoadingForm_ClosesOnTheTickAfterTheCloseFlag()
        {
            using (var form = new LoadingForm())
            {
                // Mono's auto-scaling leaves this 18-pixel-high fixed form a client height of -1,
                // which libgdiplus cannot paint; the size is put back as the designer set it.
                form.ClientSize = new Size(275, 18);
                form.Show();
                Pump(() => false, 300);
                Assert.True(form.Visible);

                form.SetCloseFlag();
                // The form is not closed inside SetCloseFlag itself, so the test keeps the message
                // loop running until the form is hidden or disposed.
                Pump(() => form.IsDisposed || !form.Visible, 5000);
                Assert.False(form.Visible);
            }
        }

        /// <summary>
        /// Runs the message loop until done returns true or the time runs out. It asserts nothing
        /// itself, so each caller checks the outcome afterwards.
        /// </summary>
        static void Pump(Func<bool> done, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void ResourceTools_WritesTheMatchingResource()
        {
            string target = Path.Combine(m_dir, "form.resources");
            File.WriteAllText(target, "old");

            // The lowercase name "loadingform" is expected to select the
            // ObriVex.LoadingForm.resources stream. The target's old content must be fully
            // replaced by the resource's exact bytes.
            ResourceTools.RecreateExecutableResources("loadingform", target);

            using (Stream resource = typeof(LoadingForm).Assembly.GetManifestResourceStream("ObriVex.LoadingForm.resources"))
            {
                var expected = new MemoryStream();
                resource.CopyTo(expected);
                Assert.Equal(expected.ToArray(), File.ReadAllBytes(target));
            }
        }
    }
}

/*
 * Gives each test its own temporary machine: Mono's registry files, an install folder, a Windows
 * folder and a home folder under Root, plus an Env map that is applied to every program Run
 * starts. SetValue, Values and GetValue read and write the registry's values.xml files directly,
 * so a test can prepare keys before a run and inspect them after it. Script writes executable
 * shell scripts, Serve starts a local HTTP server and routes the programs' web traffic through it,
 * and Dispose stops that server and deletes Root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Going9.Tests
{
    /// <summary>
    /// A temporary machine for one test: Mono's registry files (HKLM and HKU under reg/, HKCU under
    /// home/), an install folder, a Windows folder, and the programs started as their users start
    /// them, with that registry.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        /// <summary>
        /// Registry paths under HKLM that the tests prepare and inspect.
        /// </summary>
        public const string Going9Key = @"SOFTWARE\VELRATO Technology\Going9";
        public const string RunOnceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";

        public readonly string Root = Path.Combine(Path.GetTempPath(), "going9-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Four levels above the test build output, e.g. from &lt;repo&gt;/tests/bin/Debug/net48/
        /// up to &lt;repo&gt;.
        /// </summary>
        public static readonly string RepoDir = Path.GetFullPath(Path.Combine(BinDir, "../../../.."));

        public Sandbox()
        {
            Directory.CreateDirectory(Path.Combine(InstallDir, "TempDir"));
            Directory.CreateDirectory(Path.Combine(InstallDir, "UpdateFile"));
            Directory.CreateDirectory(WinDir);
            Directory.CreateDirectory(Home);
            // MONO_IOMAP=all lets the programs use backslash paths and mismatched case on this
            // file system.
            Env["MONO_IOMAP"] = "all";
            // Points Mono's HKLM and HKU at Root/reg; HKCU follows HOME instead, which is why
            // KeyFile maps it under Home.
            Env["MONO_REGISTRY_PATH"] = Path.Combine(Root, "reg");
            Env["HOME"] = Home;
            Env["windir"] = WinDir;
            // Folders on PATH are searched in order, so the programs in stubs/bin are found before
            // any system ones.
            Env["PATH"] = Path.Combine(RepoDir, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            // Runs last so the key's folder is created under the Root set up above.
            SetValue("HKLM", Going9Key, "InstallDir", InstallDir);
        }

        public string InstallDir { get { return Path.Combine(Root, "Going9"); } }
        public string TempDir { get { return Path.Combine(InstallDir, "TempDir"); } }
        public string WinDir { get { return Path.Combine(Root, "Windows"); } }
        public string Home { get { return Path.Combine(Root, "home"); } }

        /// <summary>
        /// Maps a hive and key to Mono's values.xml file, with the key lowercased and backslashes
        /// turned to slashes; e.g. ("HKLM", RunOnceKey) gives
        /// Root/reg/LocalMachine/software/microsoft/windows/currentversion/runonce/values.xml, and
        /// any hive other than HKCU or HKU is treated as HKLM.
        /// </summary>
        string KeyFile(string hive, string key)
        {
            string root = hive == "HKCU" ? Path.Combine(Home, ".mono", "registry", "CurrentUser")
                : Path.Combine(Root, "reg", hive == "HKU" ? "Users" : "LocalMachine");
            return Path.Combine(root, key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        }

        XDocument Load(string file)
        {
            // A key with no file reads as an empty values element, so lookups on it find nothing.
            return File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("values"));
        }

        public void SetValue(string hive, string key, string name, string value)
        {
            string file = KeyFile(hive, key);
            XDocument doc = Load(file);
            // Drops any value already under this name first, so each name occurs once and
            // ToDictionary in Values sees no duplicates.
            doc.Root.Elements().Where(v => (string)v.Attribute("name") == name).Remove();
            doc.Root.Add(new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            doc.Save(file);
        }

        /// <summary>The key's string values by name; empty when the key is absent.</summary>
        public Dictionary<string, string> Values(string hive, string key)
        {
            return Load(KeyFile(hive, key)).Root.Elements().ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
        }

        public string GetValue(string hive, string key, string name)
        {
            string value;
            return Values(hive, key).TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Writes a shell script that Mono starts like a program; it says its name when it runs.</summary>
        public string Script(string path, string body = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The default body prints "ran <name> in <folder>", which the update tests match to
            // see where a setup ran.
            File.WriteAllText(path, "#!/bin/sh\n" + (body ?? "echo \"ran $(basename \"$0\") in $PWD\"") + "\n");
            // Waits for chmod so the script is executable before anyone starts it.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        /// <summary>Runs a built program of the product under Mono and returns what it printed.</summary>
        public string Run(string exe, params string[] args)
        {
            // Path.Combine returns exe unchanged when it is already absolute, which is how
            // UpdaterTests runs a copy outside BinDir; each argument is wrapped in quotes.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Root,
            };
            foreach (var pair in Env)
                info.EnvironmentVariables[pair.Key] = pair.Value;
            using (Process process = Process.Start(info))
            {
                // Reading starts before the wait so a full output pipe cannot block the child
                // while we wait on it.
                var output = process.StandardOutput.ReadToEndAsync();
                // After 60 seconds the child is killed and the test fails with a timeout.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException(exe + " did not end");
                }
                return output.Result;
            }
        }

        public string Command(params string[] args)
        {
            return Run("Going9Command.exe", args);
        }

        /// <summary>
        /// Set only by Serve; Dispose checks it for null.
        /// </summary>
        Process m_server;

        /// <summary>Starts the update server stand-in on the files under root and points http_proxy at it.</summary>
        public void Serve(string root)
        {
            var info = new ProcessStartInfo("python3", "\"" + Path.Combine(RepoDir, "stubs", "UpdateServer", "serve.py") + "\" \"" + root + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            m_server = Process.Start(info);
            // Stderr is drained in the background so the server never blocks writing to it.
            m_server.BeginErrorReadLine();
            // The server's first line of output ends with its port, which becomes the proxy
            // address below.
            string port = m_server.StandardOutput.ReadLine().Split(' ').Last();
            Env["http_proxy"] = "http://127.0.0.1:" + port;
            Env["no_proxy"] = "";
        }

        public void Dispose()
        {
            if (m_server != null && !m_server.HasExited)
                m_server.Kill();
            // Deletion problems are ignored so cleanup never hides the test's own result.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}

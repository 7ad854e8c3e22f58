/*
 * Finds running processes whose main module, or for the client check any loaded module, matches a
 * fixed file name, and ends them. The private haveProcess scan underlies every query, list and
 * cleanup method. cleanupProcess passes its scan results to KillProcess(List), which calls
 * KillProcess(int) for each entry. Each process is first asked to close its main window and given
 * up to five seconds before it is killed. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ObriVex {
    class Go9ProcessController {
        /// <summary>
        /// Every process in the list is tried even after one fails; the result is true only if all
        /// succeeded, and an empty list gives true.
        /// </summary>
        public bool KillProcess(List<ProcessDetail> proDetailList) {
            bool doClose = true;
            foreach (ProcessDetail detail in proDetailList) {
                bool success = this.KillProcess(Convert.ToInt32(detail.PID));
                // Once doClose turns false it stays false, so later successes cannot reset it.
                if (doClose)
                    doClose = success;
            }
            return doClose;
        }

        /// <summary>
        /// Returns false when the lookup or kill throws, for example when no process has that id;
        /// otherwise true.
        /// </summary>
        public bool KillProcess(int pid) {
            try {
                using (Process pro = Process.GetProcessById(pid)) {
                    if (pro == null)
                        return false;

                    //檢查是否我們等待的process已經正常關閉自己，沒有的話我們強制kill它
                    if (!pro.CloseMainWindow()) {
                        // CloseMainWindow returns false when there is no main window to close, so
                        // the process is killed at once.
                        pro.Kill();
                    } else if (!pro.WaitForExit(5000)) {
                        // The close request was sent, but the process was still running after 5000
                        // ms.
                        pro.Kill();
                    }
                }
            } catch (Exception) {
                return false;
            }

            return true;
        }

        public bool haveGoingRunning() {
            if (this.haveGoingClientRunning() || this.haveGoingServerRunning())
                return true;

            return false;
        }

        public bool haveGoingClientRunning() {
            // Checking loaded modules lets a process that hosts going9.ime count even though its
            // own executable has another name.
            List<ProcessDetail> proList = haveProcess("going9.ime", true);
            if (proList.Count > 0)
                return true;

            return false;
        }

        public bool haveGoingServerRunning() {
            List<ProcessDetail> proList = haveProcess("goimeserver.exe", false);
            if (proList.Count > 0)
                return true;

            return false;
        }

        public bool haveGoingClientRunning(string targetProcessFileName) {
            List<ProcessDetail> proList = haveProcess("going9.ime", true);
            foreach (ProcessDetail d in proList) {
                // Case-insensitive substring match against FilesName, which haveProcess fills with
                // the main module name.
                if (d.FilesName.ToLower().IndexOf(targetProcessFileName.ToLower()) > -1)
                    return true;
            }

            return false;
        }

        public List<ProcessDetail> getGoingServerRunningList() {
            return haveProcess("goimeserver.exe", false);
        }

        public List<ProcessDetail> getGoingClientRunningList() {
            return haveProcess("going9.ime", true);
        }

        /// <summary>
        /// An empty name returns an empty list, which is how cleanupProcess skips one side.
        /// </summary>
        private List<ProcessDetail> haveProcess(string name, bool checkLoadModule) {
            if (String.IsNullOrEmpty(name))
                return new List<ProcessDetail>();

            var processes = new List<ProcessDetail>();

            //檢查目標process是否有運行
            foreach (Process p in Process.GetProcesses()) using (p) {
                bool result = false;
                string moduleName = "";
                try {
                    // Processes whose main module cannot be read are skipped entirely, including
                    // the loaded-module check.
                    moduleName = p.MainModule.ModuleName.ToLower();
                } catch {
                    continue;
                }

                if (moduleName == name.ToLower()) {
                    result = true;
                } else {
                    if (checkLoadModule) {
                        try {
                            foreach (ProcessModule m in p.Modules) {
                                if (m.ModuleName.ToLower() == name.ToLower()) {
                                    result = true;
                                    break;
                                }
                            }
                        } catch {
                        }
                    }
                }

                // Records the main module name, not the matched module name.
                if (result)
                    processes.Add(new ProcessDetail(p.Id.ToString(), p.MainWindowTitle, moduleName));
            }

            return processes;
        }

        public bool cleanupGoingProcess() {
            return cleanupProcess("goimeserver.exe", "going9.ime");
        }


        public bool cleanupGoingServerProcess() {
            return cleanupProcess("goimeserver.exe", "");
        }


        public bool cleanupGoingClientProcess() {
            return cleanupProcess("", "going9.ime");
        }

        /// <summary>
        /// Both lists are built before any kill. Client processes are killed first, and if any
        /// client kill fails the server processes are not tried.
        /// </summary>
        private bool cleanupProcess(string targetServer, string targetClient) {
            List<ProcessDetail> ime = haveProcess(targetClient, true);

            List<ProcessDetail> goime = haveProcess(targetServer, false);

            if (!KillProcess(ime))
                return false;

            if (!KillProcess(goime))
                return false;

            return true;
        }
    }
}

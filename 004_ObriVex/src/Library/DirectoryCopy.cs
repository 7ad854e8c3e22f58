/*
 * Copies a directory tree recursively. At each level the files are copied first, then each
 * subdirectory is copied by a recursive call into a folder of the same name under the destination,
 * and missing destination folders are created along the way.
 */
using System;
using System.IO;

namespace ObriVex.Library {
    /// <summary>
    /// Methods to perform different types of Directory transactions
    /// </summary>
    public static class DirectoryCopy {

        public static bool CopyDirectory(string SourcePath, string DestinationPath, bool overwriteexisting) {
            bool ret = false;
            try {
                // A trailing backslash is added to both paths so names can be joined by plain
                // concatenation: "C:\src" becomes "C:\src\", and a file a.txt is then copied to
                // "C:\dst\a.txt".
                SourcePath = SourcePath.EndsWith(@"\") ? SourcePath : SourcePath + @"\";
                DestinationPath = DestinationPath.EndsWith(@"\") ? DestinationPath : DestinationPath + @"\";

                if (Directory.Exists(SourcePath)) {
                    if (Directory.Exists(DestinationPath) == false)
                        Directory.CreateDirectory(DestinationPath);

                    foreach (string fls in Directory.GetFiles(SourcePath)) {
                        FileInfo flinfo = new FileInfo(fls);
                        // When overwriteexisting is false, an existing target file makes CopyTo
                        // throw, and that exception ends the whole copy.
                        flinfo.CopyTo(DestinationPath + flinfo.Name, overwriteexisting);
                    }
                    foreach (string drs in Directory.GetDirectories(SourcePath)) {
                        DirectoryInfo drinfo = new DirectoryInfo(drs);
                        if (CopyDirectory(drs, DestinationPath + drinfo.Name, overwriteexisting) == false)
                            ret = false;
                    }
                }
                // This line runs on every path that does not throw, including when the source
                // directory does not exist, so the method returns true unless an exception
                // escapes.
                ret = true;
            }
            catch (Exception ex) {
                throw ex;
            }
            return ret;
        }
    }
}

/*
 * Writes embedded manifest resources of the running assembly to a file on disk. Every resource
 * whose name contains resSource, ignoring case, is copied to tarFileName after any existing file
 * there is deleted. When several names match, each copy replaces the previous one, so the last
 * match remains.
 */
using System;
using System.IO;
using System.Reflection;

namespace ObriVex
{
    class ResourceTools
    {
        public static void RecreateExecutableResources(string resSource, string tarFileName)
        {            
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] assemblyRes = asm.GetManifestResourceNames();
            foreach (var res in assemblyRes) {
                if (res.ToLower().IndexOf(resSource.ToLower()) >= 0) {
                    var tarFile = new FileInfo(tarFileName);
                    try {
                        if (tarFile.Exists)
                            tarFile.Delete();
                    } catch (Exception ) {
                        // If the existing file cannot be deleted, this resource is skipped and the
                        // loop moves on.
                        continue;
                    }

                    using (var outStream = tarFile.OpenWrite()) {
                        using (var inStream = asm.GetManifestResourceStream(res)) {
                            const int bufferSize = 4096;
                            var buffer = new byte[bufferSize];

                            int byteRW = 0;
                            // Copies in 4096-byte chunks until Read returns 0.
                            while ((byteRW = inStream.Read(buffer, 0, bufferSize)) > 0) {
                                outStream.Write(buffer, 0, byteRW);
                            }

                            outStream.Close();
                            inStream.Close();
                        }
                    }
                }         
            }
        }
    }
}

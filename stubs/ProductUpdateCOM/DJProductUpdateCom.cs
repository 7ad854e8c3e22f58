// Stand-in for the maker's ProductUpdateCOM COM server, written from the updater's calls: it
// compares the server's update record with the local one and downloads the packages that are new.
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace ProductUpdateCOM
{
    public interface DJProductUpdateCom
    {
        string ProductID { get; set; }
        string UpdateRecordFile { get; set; }
        string UpdateURL { get; set; }
        string InstallPath { get; set; }
        int LocalMachine { get; set; }
        string TempDir { get; set; }
        /// <summary>"1" stops the update before its next download.</summary>
        string Cancel { get; set; }
        /// <summary>"_HAVENEWEST", "_NONE" or "_CONNECT_FAIL".</summary>
        string CheckNewest { get; }
        /// <summary>Downloads the new packages: "_OK", "_NONE" or "_CONNECT_FAIL".</summary>
        string CheckProduct { get; }
    }

    public class DJProductUpdateComClass : DJProductUpdateCom
    {
        public string ProductID { get; set; }
        public string UpdateRecordFile { get; set; }
        public string UpdateURL { get; set; }
        public string InstallPath { get; set; }
        public int LocalMachine { get; set; }
        public string TempDir { get; set; }
        public string Cancel { get; set; }

        string ProductUrl
        {
            get { return "http://" + UpdateURL + "/" + ProductID + "/"; }
        }

        /// <summary>The packages that the server's record lists and the local record lacks; null when the server can't be read.</summary>
        string[] NewPackages()
        {
            string server;
            try
            {
                using (var client = new WebClient())
                    server = client.DownloadString(ProductUrl + "UpdateRecord.txt");
            }
            catch (WebException)
            {
                return null;
            }
            string[] local = File.Exists(UpdateRecordFile) ? File.ReadAllLines(UpdateRecordFile).Select(l => l.Trim()).ToArray() : new string[0];
            return server.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !local.Contains(l)).ToArray();
        }

        public string CheckNewest
        {
            get
            {
                string[] packages = NewPackages();
                return packages == null ? "_CONNECT_FAIL" : packages.Length > 0 ? "_HAVENEWEST" : "_NONE";
            }
        }

        public string CheckProduct
        {
            get
            {
                string[] packages = NewPackages();
                if (packages == null)
                    return "_CONNECT_FAIL";
                int downloaded = 0;
                foreach (string package in packages)
                {
                    if (Cancel == "1")
                        break;
                    try
                    {
                        Directory.CreateDirectory(TempDir);
                        using (var client = new WebClient())
                            client.DownloadFile(ProductUrl + package, Path.Combine(TempDir, package));
                    }
                    catch (WebException)
                    {
                        return "_CONNECT_FAIL";
                    }
                    File.AppendAllText(UpdateRecordFile, package + Environment.NewLine);
                    downloaded++;
                }
                return downloaded > 0 ? "_OK" : "_NONE";
            }
        }
    }
}

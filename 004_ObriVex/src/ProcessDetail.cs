/*
 * Groups a process's ID, window title and file name, all stored as strings, in one value type.
 */
namespace ObriVex
{
    struct ProcessDetail
    {
        public string PID;
        public string TitleName;
        public string FilesName;

        public ProcessDetail(string pid, string title, string file)
        {
            this.PID = pid;
            this.TitleName = title;
            this.FilesName = file;
        }
    }
}

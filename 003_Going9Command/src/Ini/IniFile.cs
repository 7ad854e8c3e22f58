/*
 * Thin wrapper over the Win32 private-profile functions that reads and writes key values in one
 * INI file, whose path is fixed at construction.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Ini
{
    public class IniFile 
    {
        // 声明INI文件的写操作函数 WritePrivateProfileString()   
        [DllImport("kernel32")]  
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        // 声明INI文件的读操作函数 GetPrivateProfileString()   
        [DllImport("kernel32")]    
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath); 


        public string path;

        /// <summary>
        /// 类的构造函数，传递INI文件名
        /// </summary>
        public IniFile(string INIPath)   
        {
            path = INIPath;
        } 

        /// <summary>
        /// 写INI文件
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)  
        {  
            // The Win32 call creates the file and section when they do not exist yet, and its
            // return value is discarded.
            WritePrivateProfileString(Section, Key, Value, this.path);   
        }

        /// <summary>
        /// 读取INI文件
        /// </summary>
        public string IniReadValue(string Section, string Key)    
        {   
            StringBuilder temp = new StringBuilder(255);    
            // A missing key reads as "0", and longer values are cut to fit the 255-character
            // buffer, which includes the terminator.
            GetPrivateProfileString(Section, Key, "0", temp, 255, this.path);  
            return temp.ToString();   
        }  
    }
}

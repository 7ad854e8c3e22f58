using System;


namespace ObriVex.Library
{
    /// <summary>
    /// 匯入使用者辭典抽象類別
    /// </summary>
    public abstract class ImportBase
    {
        /// <summary>
        /// 匯入使用者備份的 .tbl 檔
        /// implement by DerivedClass
        /// </summary>
        public abstract Boolean ImportTextFile();
    }
}

namespace ObriVex.Library
{
    /// <summary>
    /// 匯出使用者辭典抽象類別
    /// </summary>
    public abstract class ExportBase
    {
        /// <summary>
        /// 匯出 .tbl 檔到使用者想要備份的位置
        /// implement by DerivedClass
        /// </summary>
        public abstract void ExportTextFile();
    }
}

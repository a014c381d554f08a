namespace Jalnovik.EDS.ExcelAddIn.Core.Const
{
    /// <summary>
    /// The workbook file types, as the Category property names them.
    /// </summary>
    public static class FileTypeFlag
    {
        public const string PMS_FILE_DESIGN = "PMS_FILE_DESIGN";
    }

    /// <summary>
    /// Keys with a meaning of their own in a workbook.
    /// </summary>
    public static class SystemKey
    {
        /// <summary>
        /// A table row of type DeleteId deletes a sub-part instead of adding one.
        /// </summary>
        public static bool IsDeleteId(string tableType)
        {
            return tableType == "DeleteId";
        }
    }

    /// <summary>
    /// What a compiled table row reports to the run item.
    /// </summary>
    public enum EnumBomTableComputeResult
    {
        DRAWING_NOT_MATCH
    }
}

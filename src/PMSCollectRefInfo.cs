/*
 * Specializes CollectRefInfo for PMS workbooks; both constructors pass through to the base, and
 * two range-name constants are declared.
 */
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.Business.Base;



namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    internal class PMSCollectRefInfo : CollectRefInfo
    {
        const string _SCSNO = "SCSNo";
        const string _DRAWING = "Drawing";

        public PMSCollectRefInfo() : base() { }

        public PMSCollectRefInfo(EditorInterface editor) : base(editor) { }
    }
}

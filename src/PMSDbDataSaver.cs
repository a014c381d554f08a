/*
 * Builds a PMS editor by creating its reference collector and compile manager, each given this
 * editor.
 */
using Jalnovik.EDS.ExcelAddIn.Business.Base;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class PMSDbDataSaver : EditorInterface
    {
        public PMSDbDataSaver() : base() {              
            CollectRefInfo = new PMSCollectRefInfo(this);
            CompileManager = new PMSCompileManager(this);
        }        
    }
}

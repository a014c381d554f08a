/*
 * Reads table rows with condition support. The only specialization is GetTableType, which reports
 * the TableType of the base class's TempRowEntity.
 */
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EGI.PlatformService.Contract.Dto;


namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class PMSTableReader : DataReaderBaseForCondition<TableEntityBase>
    {
       
        public PMSTableReader(EpdRangeInfoDto config):base(config)
        {
           
        }
        protected override string GetTableType()
        {
            return TempRowEntity.TableType;
        }
    }
}

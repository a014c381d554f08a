/*
 * Reads title rows into TitleCAEntity objects through DataReaderBase, passing the range
 * configuration straight to the base constructor.
 */
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class TitleReader : DataReaderBase<TitleCAEntity>
    {
        public TitleReader(EpdRangeInfoDto config)
            : base(config)
        { }
    }
}

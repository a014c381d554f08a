/*
 * Reads part SCS rows into PartInfoBase entities through DataReaderBase, passing the range
 * configuration to the base constructor and adding nothing else.
 */
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class PMSPartSCSInfoReader : DataReaderBase<PartInfoBase>
    {
        public PMSPartSCSInfoReader(EpdRangeInfoDto config)
            : base(config)
        { }
    }
}

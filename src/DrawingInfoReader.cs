/*
 * Reads drawing-info rows into DrawingInfoBase entities through DataReaderBase, passing the given
 * range configuration to the base constructor and adding no logic of its own.
 */
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class DrawingInfoReader : DataReaderBase<DrawingInfoBase>
    {
        public DrawingInfoReader(EpdRangeInfoDto config)
            : base(config)
        { }
    }
}

/*
 * Runs the compile for PMS design files. ReadData loads the sheets into a PMSEntity, GetExpand
 * derives the expand flag from its title, and CompileCode passes that entity, along with the file
 * settings, to PMSCodeBuilder.
 */
using System;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class PMSCompileManager : CompilerMangaerBase
    {
        /// <summary>
        /// Set by ReadData. CompileCode and GetExpand both read it, so they need ReadData to have
        /// run first.
        /// </summary>
        PMSEntity _excelData;

        public PMSCompileManager(EditorInterface data) : base(data) { }

        protected override string CompileCode()
        { 
            return new PMSCodeBuilder
            {
                CANo = CompileData.PCNo,                           
                FileType = CurrentFileType,
                RangeConfigList = CompileData.RangeConfigInfo,
                DbPropertyList = CompileData.GetDbPropertyList(),                
                ExcelData = _excelData,
                IsBlock = IsBlock
            }.Compile();
        }

        /// <summary>
        /// An empty Expand value, or "Y" in any case with surrounding spaces such as " y ", gives
        /// 1. Any other text, such as "N", gives 0.
        /// </summary>
        protected override void GetExpand()
        {
            if (string.IsNullOrEmpty(_excelData.TitleId.Expand))
            {
                Expand = 1;
            }
            else if (_excelData.TitleId.Expand.ToUpper().Trim() == "Y")
            {
                Expand = 1;
            }
            else
            {
                Expand = 0;
            }
        }

        protected override void ReadData()
        {
            // Any file type other than the PMS design type throws a plain Exception and leaves
            // _excelData unset.
            if (CurrentFileType != FileTypeFlag.PMS_FILE_DESIGN)
                throw new Exception();

            PMSEntity pms = new PMSEntity();
            pms.ReadSheetInfo();
            _excelData = pms;
        }         
    }
}

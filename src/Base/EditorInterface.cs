using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// The editor of an open workbook that the host calls; a workbook type wires in its steps.
    /// </summary>
    public abstract class EditorInterface
    {
        public CollectRefInfo CollectRefInfo { get; set; }

        public CompilerMangaerBase CompileManager { get; set; }

        /// <summary>
        /// The number that names the compiled class; set by the host.
        /// </summary>
        public string PCNo { get; set; }

        public Dictionary<string, EpdRangeInfoDto> RangeConfigInfo => FileData.Instance.RangeConfigInfoCollections;

        /// <summary>
        /// The references that the last Save collected.
        /// </summary>
        public List<string> RefList { get; private set; }

        /// <summary>
        /// The column names that the configurable ranges (IsFix 0) hold.
        /// </summary>
        public List<string> GetDbPropertyList()
        {
            var configs = RangeConfigInfo.Values.Where(p => p.RangeFullInfo.IsFix == 0).ToList();
            return new FileEntity().GetEntityListFromCache<ConfigableEntity>(configs)
                .SelectMany(p => p.Data.Keys).Distinct().ToList();
        }

        /// <summary>
        /// Collects the references, then compiles the workbook and returns its VB source.
        /// </summary>
        public string Save()
        {
            RefList = CollectRefInfo.Collect();
            return CompileManager.Compile();
        }
    }

    /// <summary>
    /// Collects what a workbook refers to: its parts' SCS numbers and its drawings.
    /// </summary>
    public class CollectRefInfo
    {
        private readonly EditorInterface _editor;

        public CollectRefInfo()
        {
        }

        public CollectRefInfo(EditorInterface editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// The distinct SCSNo cells of the PartInfo rows and Drawing cells of the Drawing rows.
        /// </summary>
        public List<string> Collect()
        {
            var file = new FileEntity { ConfigList = _editor.RangeConfigInfo.Values.ToList() };
            return file.GetEntityListFromCache<PartInfoBase>(file.GetRangeConfigByFindName("PartInfo"))
                .Select(p => p.Data.GetValueOrDefault("SCSNo"))
                .Concat(file.GetEntityListFromCache<DrawingInfoBase>(file.GetRangeConfigByFindName("Drawing"))
                .Select(p => p.Data.GetValueOrDefault("Drawing")))
                .Where(p => p != null).Distinct().ToList();
        }
    }

    /// <summary>
    /// Compiles an open workbook: reads it, takes its Expand flag, then builds its code.
    /// </summary>
    public abstract class CompilerMangaerBase
    {
        protected CompilerMangaerBase(EditorInterface data)
        {
            CompileData = data;
        }

        protected EditorInterface CompileData { get; }

        protected string CurrentFileType => FileData.Instance.FileType;

        /// <summary>
        /// Makes the compiled class report itself as a block run item.
        /// </summary>
        public bool IsBlock { get; set; }

        /// <summary>
        /// 1 where the workbook's sub-parts are expanded, else 0.
        /// </summary>
        public int Expand { get; protected set; }

        public string Compile()
        {
            ReadData();
            GetExpand();
            return CompileCode();
        }

        protected abstract void ReadData();

        protected abstract void GetExpand();

        protected abstract string CompileCode();
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// A workbook's range configurations and the entities read from them, each range read once.
    /// </summary>
    public class FileEntity
    {
        private readonly Dictionary<string, List<EntityBase>> _cache = new Dictionary<string, List<EntityBase>>();

        public List<EpdRangeInfoDto> ConfigList { get; set; }

        /// <summary>
        /// The configs of that FindName, or null when there are none.
        /// </summary>
        public List<EpdRangeInfoDto> GetRangeConfigByFindName(string findName)
        {
            var configs = ConfigList.Where(p => p.RangeFullInfo.FindName == findName).ToList();
            return configs.Count > 0 ? configs : null;
        }

        public List<T> GetEntityListFromCache<T>(EpdRangeInfoDto config, Point? rowRange = null) where T : EntityBase, new()
        {
            return GetEntityListFromCache<T>(config == null ? null : new List<EpdRangeInfoDto> { config }, rowRange);
        }

        /// <summary>
        /// The entities of the ranges, only those whose first row lies inside the row range when
        /// one is given; an empty list for null configs.
        /// </summary>
        public List<T> GetEntityListFromCache<T>(List<EpdRangeInfoDto> configs, Point? rowRange = null) where T : EntityBase, new()
        {
            var list = new List<T>();
            foreach (var config in configs ?? new List<EpdRangeInfoDto>())
            {
                if (!_cache.TryGetValue(config.RangeFullInfo.Name, out var entities))
                {
                    entities = Read<T>(config);
                    _cache[config.RangeFullInfo.Name] = entities;
                }
                list.AddRange(entities.OfType<T>().Where(e => rowRange == null
                    || (e.RowRange.X >= rowRange.Value.X && e.RowRange.X <= rowRange.Value.Y)));
            }
            return list;
        }

        /// <summary>
        /// Throws when the attached range is not on the sheet of the range that it attaches to.
        /// </summary>
        public void CheckAttachRangeConfig(EpdRangeInfoDto attached, List<EpdRangeInfoDto> owners)
        {
            if (!owners.Any(p => p.RangeFullInfo.SheetName == attached.RangeFullInfo.SheetName))
            {
                throw new InvalidOperationException("Range " + attached.RangeFullInfo.Name
                    + " is not on the sheet of " + attached.RangeFullInfo.AssociateRange + ".");
            }
        }

        private static List<EntityBase> Read<T>(EpdRangeInfoDto config) where T : EntityBase, new()
        {
            string readerClass = config.RangeFullInfo.ReaderClass;
            Type type = string.IsNullOrEmpty(readerClass) ? typeof(DataReaderBase<T>) : Type.GetType(readerClass, true);
            object reader = Activator.CreateInstance(type, config);
            return ((IEnumerable)type.GetMethod("Read").Invoke(reader, null)).Cast<EntityBase>().ToList();
        }
    }
}

/*
 * Turns one workbook's parsed range data into typed entity lists. ReadSheetInfo copies the range
 * configurations from the shared FileData singleton into ConfigList. It then looks up each named
 * range (Title, Input, Internal, Limitation, Formula, Table and others) and fetches that range's
 * cached entities. Next it walks each table row, or that row's sub-rows, to hang part info, each
 * part's drawings and any non-fixed ranges tied to PartInfo or Drawing onto those entities.
 * ReadSheetInfo must run before the properties are read, and the Serialize pair saves the whole
 * object to a file or loads one from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Core;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using DataRangeInfo = Jalnovik.EGI.PlatformService.Contract.Dto.EpdRangeInfoDto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    /// <summary>
    /// Holds the entities read from one sheet. It extends FileEntity, which supplies ConfigList and
    /// the cache lookups used here.
    /// </summary>
    public class PMSEntity : FileEntity
    {
        #region public property

        public TitleCAEntity Title { get; set; }

        /// <summary>
        /// Filled from the "TitleCA" range, while Title comes from "Title"; each keeps only the
        /// first entity found.
        /// </summary>
        public TitleCAEntity TitleId { get; set; }
        public List<InputParameterEntity> InputParameters { get; set; }

        public List<InputParameterEntity> InputParametersMainBranch { get; set; }
        public List<InputParameterEntity> InputParametersBranch { get; set; }

        public List<InternalParameterEntity> InternalParameters { get; set; }

        public List<InternalParameterEntity> InternalParametersMainBranch { get; set; }
        public List<InternalParameterEntity> InternalParametersBranch { get; set; }

        public List<LimitationEntity> LimitationList { get; set; }

        public List<FormulaEntity> FormulaList { get; set; }

        public List<TableEntityBase> TableEntityList { get; set; }

        /// <summary>
        /// Never left null by ReadSheetInfo, because a missing XYTable config gives an empty list.
        /// </summary>
        public List<XYTableEntity> XyTableEntities { get; set; }
        
        #endregion public property
        #region constructor

        public PMSEntity()
        {
            
        }

        #endregion constructor

        #region public method

        public void ReadSheetInfo()
        {
            // ConfigList is rebuilt from the singleton's current values on every call, so a second
            // read sees configuration changes made in between; the filters further down read it
            // directly.
            ConfigList = FileData.Instance.RangeConfigInfoCollections.Select(o => o.Value).ToList();

            var rangecofigresult = this.GetRangeConfigByFindName("Title");

            // FirstOrDefault leaves Title null when the range yields no entities.
            this.Title = this.GetEntityListFromCache<TitleCAEntity>(rangecofigresult).FirstOrDefault();

            rangecofigresult = this.GetRangeConfigByFindName("TitleCA");

            this.TitleId = this.GetEntityListFromCache<TitleCAEntity>(rangecofigresult).FirstOrDefault();

            rangecofigresult = this.GetRangeConfigByFindName("Input");

            // Input and Internal lists are only assigned when their config is found, so a property
            // keeps its earlier value, or null, when the range is absent.
            if (rangecofigresult != null)
            {
                this.InputParameters = this.GetEntityListFromCache<InputParameterEntity>(rangecofigresult);
            }
            
            rangecofigresult = this.GetRangeConfigByFindName("InputBranch");

            if (rangecofigresult != null)
            {
                this.InputParametersBranch = this.GetEntityListFromCache<InputParameterEntity>(rangecofigresult);
            }
            rangecofigresult = this.GetRangeConfigByFindName("Internal");

            if (rangecofigresult != null)
            {
                this.InternalParameters = this.GetEntityListFromCache<InternalParameterEntity>(rangecofigresult);
            }

            rangecofigresult = this.GetRangeConfigByFindName("InternalBranch");

            if (rangecofigresult != null)
            {
                this.InternalParametersBranch = this.GetEntityListFromCache<InternalParameterEntity>(rangecofigresult);
            }

            rangecofigresult = this.GetRangeConfigByFindName("Limitation");

            this.LimitationList = this.GetEntityListFromCache<LimitationEntity>(rangecofigresult);

            rangecofigresult = this.GetRangeConfigByFindName("Formula");

            this.FormulaList = this.GetEntityListFromCache<FormulaEntity>(rangecofigresult);

            rangecofigresult = this.GetRangeConfigByFindName("Table");

            this.TableEntityList = this.GetEntityListFromCache<TableEntityBase>(rangecofigresult);




            // These two configs drive the per-row part and drawing lookups in the loop below.
            var partInfoConfig = this.GetRangeConfigByFindName("PartInfo");

            var drawingConfig = this.GetRangeConfigByFindName("Drawing");

            // Picks the non-fixed ranges (IsFix == 0) whose AssociateRange is "PartInfo"; each one
            // is read per part and stored under its own range name.
            var checkPartUtilityList = this.ConfigList.Where(p => (p.RangeFullInfo.AssociateRange == "PartInfo") && p.RangeFullInfo.IsFix == 0).ToList();

            var checkDrawingUtilityList = this.ConfigList.Where(p => (p.RangeFullInfo.AssociateRange == "Drawing") && p.RangeFullInfo.IsFix == 0).ToList();

            foreach (var tableEntity in this.TableEntityList)
            {
                var ComponentList = new List<PartInfoBase>();
                // A table row with no sub-rows takes its parts from its own row range. Otherwise
                // each sub-row supplies parts from its own range, and the parent row's parts are
                // not read.
                if (tableEntity.SubEntityList == null || !tableEntity.SubEntityList.Any())
                {
                    tableEntity.PartInfoList = GetEntityListFromCache<PartInfoBase>(partInfoConfig, tableEntity.RowRange);
                    ComponentList.AddRange(tableEntity.PartInfoList);
                }
                else
                {
                    foreach (var subEntity in tableEntity.SubEntityList)
                    {
                        // Sub-rows that lack an "ID" inherit the parent row's ID, so parts read
                        // under a sub-row can still be matched to the table entry.
                        if (!subEntity.Data.ContainsKey("ID"))
                        {
                            subEntity.Data.Add("ID", tableEntity.Data["ID"]);
                        }
                        // Copies the parent's "Remark" the same way, when the parent row has one.
                        if (!subEntity.Data.ContainsKey("Remark") && tableEntity.Data.ContainsKey("Remark"))
                        {
                            subEntity.Data.Add("Remark", tableEntity.Data["Remark"]);
                        }
                        subEntity.PartInfoList = GetEntityListFromCache<PartInfoBase>(partInfoConfig, subEntity.RowRange);
                        ComponentList.AddRange(subEntity.PartInfoList);
                    } 
                }

                foreach (var part in ComponentList)
                {
                    // Attached part ranges are read only when the Drawing config exists and has at
                    // least one entry; without drawings, parts get no DataConfigableRang at all.
                    if (drawingConfig != null && drawingConfig.Count > 0)
                    {
                        foreach (var utilityConfig in checkPartUtilityList)
                        {
                            // Runs once per part for each utility config, before that config is
                            // used to read entities from the part's row range.
                            this.CheckAttachRangeConfig(utilityConfig, partInfoConfig);
                            var entityList = GetEntityListFromCache<ConfigableEntity>(utilityConfig, part.RowRange);
                            if (entityList != null && entityList.Count > 0)
                            {
                                if (part.DataConfigableRang == null)
                                {
                                    part.DataConfigableRang = new Dictionary<string, ConfigableEntity>();
                                }
                                // An existing key is not overwritten. For example, if two utility
                                // configs share one name, the first config's first entity wins and
                                // the second is ignored.
                                if (!part.DataConfigableRang.Keys.Contains(utilityConfig.RangeFullInfo.Name))
                                {
                                    part.DataConfigableRang.Add(utilityConfig.RangeFullInfo.Name, entityList[0]);
                                }
                            }
                        }
                    }
                    // Each part's drawings come from its own row range, whether or not any
                    // attached drawing ranges exist.
                    part.PartDrawingList = GetEntityListFromCache<DrawingInfoBase>(drawingConfig, part.RowRange);

                    if (checkDrawingUtilityList == null) continue;
                    // With no non-fixed ranges tied to Drawing, the drawing walk for this part is
                    // skipped entirely.
                    if (checkDrawingUtilityList.Count <= 0) continue;
                    foreach (var drawing in part.PartDrawingList)
                    {
                        foreach (var utilityConfig in checkDrawingUtilityList)
                        {
                            // Does the same attach check as the part branch, but against the
                            // Drawing config, for every drawing and utility config pair.
                            this.CheckAttachRangeConfig(utilityConfig, drawingConfig);
                            var entityList = GetEntityListFromCache<ConfigableEntity>(utilityConfig,
                                drawing.RowRange);
                            if (entityList != null && entityList.Count > 0)
                            {
                                if (drawing.DataConfigableRang == null)
                                {
                                    drawing.DataConfigableRang =
                                        new Dictionary<string, ConfigableEntity>();
                                }
                                // As in the part branch, only the first entity per attached range
                                // name is kept, so reading again over cached drawings keeps it.
                                drawing.DataConfigableRang.TryAdd(utilityConfig.RangeFullInfo.Name, entityList[0]);
                            }

                        }

                    }

                }
            }
            //XYTableEntity
            rangecofigresult = this.GetRangeConfigByFindName("XYTable");
            if (rangecofigresult != null)
            {
                this.XyTableEntities = this.GetEntityListFromCache<XYTableEntity>(rangecofigresult);
            }
            else
            {
                this.XyTableEntities = new List<XYTableEntity>();
            }

        }
        

        public void Compile()
        {
        }

        public void ReaderTest()
        {
            this.ReadSheetInfo();
        }

        #endregion public method
        #region Serialize/Deserialize

        public void Serialize(string filename)
        {
            // Writes this instance, including every list filled by ReadSheetInfo, to the given
            // file.
            ReaderHelper.Serialize<PMSEntity>(filename, this);
        }

        public PMSEntity Deserialize(string filename)
        {
            // The loaded object is returned as a separate instance; the object this is called on
            // is left unchanged.
            return ReaderHelper.Deserialize<PMSEntity>(filename);
        }

        #endregion Serialize/Deserialize
    }
}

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
    public class PMSEntity : FileEntity
    {
        #region public property

        public TitleCAEntity Title { get; set; }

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
            // Snapshot of all cached range configs. The lookups below and the utility filters both
            // read from it.
            ConfigList = FileData.Instance.RangeConfigInfoCollections.Select(o => o.Value).ToList();

            var rangecofigresult = this.GetRangeConfigByFindName("Title");

            // Only the first entity is kept. Title stays null when the range yields nothing.
            this.Title = this.GetEntityListFromCache<TitleCAEntity>(rangecofigresult).FirstOrDefault();

            rangecofigresult = this.GetRangeConfigByFindName("TitleCA");

            this.TitleId = this.GetEntityListFromCache<TitleCAEntity>(rangecofigresult).FirstOrDefault();

            rangecofigresult = this.GetRangeConfigByFindName("Input");

            // Parameter lists are only assigned when their range is configured. Otherwise they
            // keep their previous value, which is null on a fresh instance.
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

            // Limitation, Formula and Table are read without a null check on their config.
            this.LimitationList = this.GetEntityListFromCache<LimitationEntity>(rangecofigresult);

            rangecofigresult = this.GetRangeConfigByFindName("Formula");

            this.FormulaList = this.GetEntityListFromCache<FormulaEntity>(rangecofigresult);

            rangecofigresult = this.GetRangeConfigByFindName("Table");

            this.TableEntityList = this.GetEntityListFromCache<TableEntityBase>(rangecofigresult);




            var rangecofigresult1s = this.GetRangeConfigByFindName("PartInfo");

            var drawresult = this.GetRangeConfigByFindName("Drawing");

            // Utility ranges that attach to PartInfo and have IsFix == 0. Drawing utilities are
            // selected the same way below.
            var checkPartUtilityList = this.ConfigList.Where(p => (p.RangeFullInfo.AssociateRange == "PartInfo") && p.RangeFullInfo.IsFix == 0).ToList();

            var checkDrawingUtilityList = this.ConfigList.Where(p => (p.RangeFullInfo.AssociateRange == "Drawing") && p.RangeFullInfo.IsFix == 0).ToList();

            // This throws NullReferenceException if the cache returns null for the Table config.
            foreach (var rangecofigresult1 in this.TableEntityList)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                var ComponentList = new List<PartInfoBase>();
                // A table without sub-entities reads its parts directly by its own row range.
                // Otherwise parts are read per sub-entity, and the table's own PartInfoList is
                // left unset.
                if (rangecofigresult1.SubEntityList == null || !rangecofigresult1.SubEntityList.Any())
                {
                    rangecofigresult1.PartInfoList = GetEntityListFromCache<PartInfoBase>(rangecofigresult1s, rangecofigresult1.RowRange);
                    ComponentList.AddRange(rangecofigresult1.PartInfoList);
                }
                else
                {
                    foreach (var rangecofigresult2 in rangecofigresult1.SubEntityList)
                    {
                        // Copies the parent table row's ID into sub-entities that lack one. The
                        // indexer throws KeyNotFoundException if the parent row itself has no
                        // "ID".
                        if (!rangecofigresult2.Data.ContainsKey("ID"))
                        {
                            rangecofigresult2.Data.Add(("ID"), rangecofigresult1.Data["ID"]);
                        }
                        // Copies the parent's "Remark" the same way, when the parent row has one.
                        if (!rangecofigresult2.Data.ContainsKey("Remark") && rangecofigresult1.Data.ContainsKey("Remark"))
                        {
                            rangecofigresult2.Data.Add(("Remark"), rangecofigresult1.Data["Remark"]);
                        }
                        rangecofigresult2.PartInfoList = GetEntityListFromCache<PartInfoBase>(rangecofigresult1s, rangecofigresult2.RowRange);
                        ComponentList.AddRange(rangecofigresult2.PartInfoList);
                    } 
                }

                foreach (var rangecofigresult2 in ComponentList)
                {
                    // Part utility ranges are attached only when a Drawing range is configured.
                    // Without one, parts get no DataConfigableRang at all.
                    if (drawresult != null && drawresult.Count > 0)
                    {
                        Dictionary<string, object> dic1 = new Dictionary<string, object>();
                        // dic1 is built but not passed anywhere in the shown code.
                        dic1.Add(drawresult[0].RangeFullInfo.Name, new List<EntityBase>() { rangecofigresult2 });
                        foreach (var rangecofig1 in checkPartUtilityList)
                        {
                            // The attached range config is checked against the PartInfo config
                            // before its entities are read by the part's row range.
                            this.CheckAttachRangeConfig(rangecofig1, rangecofigresult1s);
                            var entiylist = GetEntityListFromCache<ConfigableEntity>(rangecofig1, rangecofigresult2.RowRange);
                            if (entiylist != null && entiylist.Count > 0)
                            {
                                if (rangecofigresult2.DataConfigableRang == null)
                                {
                                    rangecofigresult2.DataConfigableRang = new Dictionary<string, ConfigableEntity>();
                                }
                                // Only the first entity found per attached range name is kept.
                                // Later configs with the same name are ignored rather than
                                // overwriting it.
                                if (!rangecofigresult2.DataConfigableRang.Keys.Contains(rangecofig1.RangeFullInfo.Name))
                                {
                                    rangecofigresult2.DataConfigableRang.Add(rangecofig1.RangeFullInfo.Name, entiylist[0]);
                                }
                            }
                        }
                    }
                    // Drawings are looked up by the part's row range, so each part gets only the
                    // drawing rows that fall within its own rows.
                    rangecofigresult2.PartDrawingList = GetEntityListFromCache<DrawingInfoBase>(drawresult, rangecofigresult2.RowRange);

                    // With no drawing utility ranges configured, drawings are left without
                    // attached settings.
                    if (checkDrawingUtilityList == null) continue;
                    if (checkDrawingUtilityList.Count <= 0) continue;
                    foreach (var rangecofigresult3 in rangecofigresult2.PartDrawingList)
                    {
                        foreach (var rangecofig1 in checkDrawingUtilityList)
                        {
                            this.CheckAttachRangeConfig(rangecofig1, drawresult);
                            var entiylist = GetEntityListFromCache<ConfigableEntity>(rangecofig1,
                                rangecofigresult3.RowRange);
                            if (entiylist != null && entiylist.Count > 0)
                            {
                                if (rangecofigresult3.DataConfigableRang == null)
                                {
                                    rangecofigresult3.DataConfigableRang =
                                        new Dictionary<string, ConfigableEntity>();
                                }
                                // As in the part branch, only the first entity per attached range
                                // name is kept, so reading again over cached drawings keeps it.
                                rangecofigresult3.DataConfigableRang.TryAdd(rangecofig1.RangeFullInfo.Name, entiylist[0]);
                            }

                        }

                    }

                }
            }
            //XYTableEntity
            rangecofigresult = this.GetRangeConfigByFindName("XYTable");
            // XyTableEntities is never left null. A missing XYTable range yields an empty list.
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
            // Runs the full read from the current FileData cache.
            this.ReadSheetInfo();
        }

        #endregion public method
        #region Serialize/Deserialize

        public void Serialize(string filename)
        {
            // Writes this whole object graph, including parts, drawings and attached settings, to
            // the file.
            ReaderHelper.Serialize<PMSEntity>(filename, this);
        }

        /// <summary>
        /// Returns a new instance read from the file. The current instance is not changed.
        /// </summary>
        public PMSEntity Deserialize(string filename)
        {
            return ReaderHelper.Deserialize<PMSEntity>(filename);
        }

        #endregion Serialize/Deserialize
    }
}

/*
 * Generates the source text of a PMS run-item class from the sheet data held in ExcelData. Compile
 * builds the class shell and its overriding SelectSubPart sub first. It then feeds input
 * parameters, XY tables, formulas, limitations, parameter saving, formula-associated ranges, table
 * rows and the output property list into that class, and returns the class's generated code.
 * ClassObject and FunSelectSubPart are shared state: each compiled table row writes into
 * SelectSubPart and adds its own part and drawing functions to the class. For that reason
 * CreateClass and CreateOverridesFunction must run before any other step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.Commons;
using System.Reflection;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.PMS
{
    public class PMSCodeBuilder : CompilerBase
    {
        public PMSCodeBuilder()
            : base()
        {
        }

        /// <summary>
        /// Sheet content to compile. Compile reads its XY tables, formulas, limitations, table rows
        /// and cached configurable ranges, so this must be set before Compile is called.
        /// </summary>
        public PMSEntity ExcelData
        {
            get;
            set;
        }

        /// <summary>
        /// The generated SelectSubPart override. Parameter saving, formula-associated ranges and
        /// table rows all emit their code into it.
        /// </summary>
        private VBFunction FunSelectSubPart
        {
            get;
            set;
        }

        public override string Compile()
        {

            CreateClass();
            CreateOverridesFunction();

            Initialize(ExcelData);
            base.GenSetInputParameterFunc();

            // The XY-table function reaches GenComputInternalPara only when the formula list is
            // non-empty. With no formulas, no internal-parameter function is generated here.
            VBFunction computeInternalFunct = CompileXYTable(ExcelData.XyTableEntities);

            if (ExcelData.FormulaList != null && ExcelData.FormulaList.Count > 0)
            {
                VBFunction funcFormula = CompileFormula(ExcelData.FormulaList);
                base.GenComputInternalPara(new VBFunction[] { computeInternalFunct, funcFormula });
            } 

            CompileLimitation(ExcelData.LimitationList);

            base.SaveAllParaList(FunSelectSubPart);

            // For each range configured as associated with "Formula", the cached configurable
            // entities of that range are compiled into SelectSubPart.
            foreach (EpdRangeInfoDto rangeConfig in GetAssociateConfigableRange("Formula"))
            { 
                List<ConfigableEntity> entityList = ExcelData.GetEntityListFromCache<ConfigableEntity>(rangeConfig);
                CompileFormulaAssociate(entityList, rangeConfig, FunSelectSubPart);
            }

            CompileTableEntities(ExcelData.TableEntityList);
            GenOutputProertyListFunction();
            // The code text is generated only after every function has been added to ClassObject,
            // so this call must stay last.
            return ClassObject.GenCode();
        }

        /// <summary>
        /// Starts a fresh VBClass, replacing any earlier one, and sets its imports, the PMS
        /// namespace, public visibility, the IsBlock flag and the PMSRunItem base class.
        /// </summary>
        private void CreateClass()
        {
            ClassObject = new VBClass();

            ClassObject.AddUsing("System");
            ClassObject.AddUsing("System.Collections");
            ClassObject.AddUsing("System.Collections.Generic");
            ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.FunctionLibrary");
            ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.Business.RunItemBase");
            ClassObject.AddUsing("Microsoft.VisualBasic.Information");
            ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.Core.Data");
            ClassObject.Namespace = "PMS";
            ClassObject.IsPublic = true;
            ClassObject.IsBlock = IsBlock;
            ClassObject.BaseClass = "PMSRunItem";
        }

        /// <summary>
        /// Creates the public overriding Sub SelectSubPart and registers it with the class. Later
        /// steps append their statements to it through FunSelectSubPart.
        /// </summary>
        private void CreateOverridesFunction()
        {
            FunSelectSubPart = new VBFunction("SelectSubPart");
            FunSelectSubPart.IsPublic = true;
            FunSelectSubPart.IsOverride = true;
            FunSelectSubPart.IsSub = true;

            ClassObject.AddFucntion(FunSelectSubPart);
        }

        /// <summary>
        /// Expands one level of grouping: a row with sub-entities is compiled only through its
        /// children, and the parent row itself gets no code. A null or empty list produces nothing.
        /// </summary>
        private void CompileTableEntities(List<TableEntityBase> listEnt)
        {
            if (listEnt == null || listEnt.Count <= 0)
                return;

            foreach (TableEntityBase ent in listEnt)
            {
                if (ent.SubEntityList != null && ent.SubEntityList.Count > 0)
                {
                    foreach (TableEntityBase child in ent.SubEntityList)
                    {
                        CompileTableEntity(child);
                    }
                }
                else
                {
                    CompileTableEntity(ent);
                }
            }
        }

        /// <summary>
        /// Compiles one table row into SelectSubPart plus a part-info function. It then fills that
        /// function with BOM parameter assignments, left-most part-info code, snapshot part
        /// numbers, associated ranges and drawing code.
        /// </summary>
        private void CompileTableEntity(TableEntityBase tableEnt)
        {
            //忽略注释行
            if (tableEnt.Data.ContainsKey("Remark") && !string.IsNullOrEmpty(tableEnt.Data["Remark"])
                && tableEnt.Data["Remark"].StartsWith("//"))
            {
                return;
            }

            // The row compiler shares the class, the variable list and SelectSubPart, so its
            // output lands in the same generated class.
            var compileTableEnt = new CompileForTableEntitySeem<TableEntityBase>(GetRangeConfigByFindName("Table").RangeFullInfo.Name)
            {
                ClassObject = ClassObject,
                VariableList = AllVariables,
                OwnerFunct = FunSelectSubPart
            };

            String partInfoName = GetRangeConfigByFindName("PartInfo").RangeFullInfo.Name;
            var returnValueParser = new TableEntityReturnValueParser<PartInfoBase>(partInfoName);
            PartInfoBase assistiantInfo = null;

            // For delete-id table types no part info is attached, and AssistantInfo stays null.
            returnValueParser.IsDeleteId = SystemKey.IsDeleteId(tableEnt.TableType);
            if (!returnValueParser.IsDeleteId)
            {
                // Rows that are not delete-id rows use only the first part info, so PartInfoList
                // must hold at least one item here.
                assistiantInfo = tableEnt.PartInfoList[0];
                returnValueParser.AssistantInfo = assistiantInfo;
            }

            compileTableEnt.ResultValueParser = returnValueParser;
            var compileTableRsult = compileTableEnt.Compile(tableEnt);
            // The Id is the part info's "ID" cell when that cell exists. The null-conditional
            // combined with == true yields null for delete-id rows and for parts without an ID.
            compileTableRsult.Id = returnValueParser.AssistantInfo?.Data.ContainsKey("ID") == true ? returnValueParser.AssistantInfo.Data["ID"] : null;
            compileTableRsult.GenPNAssginment();

            //添加partinfo 注释****************
            compileTableRsult.PartInfoFunction.Annotation = new VBStatementAnnotation(
                new GenAnnotationInfoForEntity(partInfoName, tableEnt).GenAnnotation());

            // The steps below run only when the row compiler allows further compilation; otherwise
            // nothing more is added for this row.
            if (compileTableRsult.IsContinueCompile)
            {
                VBBomItem bomVar = new VBBomItem();

                VBFunction computePNAndSnap = compileTableRsult.PartInfoFunction;

                // ParaTo is split with "," and ">" as separators, and each pair becomes a
                // TempParams assignment. For example, key "L" with value "V:Len" emits
                // TempParams("L") = Len, while value "5" emits = 5.
                if (!string.IsNullOrEmpty(returnValueParser.AssistantInfo.ParaTo))
                {
                    Dictionary<string, string> paraList = SerializationHelper.ParseParaTo(returnValueParser.AssistantInfo.ParaTo, ",", ">");
                    foreach (var assignment in paraList)
                    {
                        computePNAndSnap.AddStatement(new VBStatementConst(bomVar.Name + ".TempParams(\"" + assignment.Key + "\") = " + (assignment.Value.StartsWith("V:") ? assignment.Value.Substring(2) : assignment.Value)));
                    }
                }


                // A separate VBBomItem, not bomVar, goes to the left-most entity compiler. That
                // compiler writes into the same part-info function and uses the row's table-type
                // dictionary.
                CompileForLeftMostEntityOfPartInfo<PartInfoBase> compileForLeftMostEnt
                                                                 = new CompileForLeftMostEntityOfPartInfo<PartInfoBase>(partInfoName)
                                                                 {
                                                                     BomVariable = new VBBomItem(),
                                                                     OwnerFunction = computePNAndSnap,
                                                                     TableTypeDictionary = compileTableRsult.TableTypeDictionary
                                                                 };
                compileForLeftMostEnt.Compile(returnValueParser.AssistantInfo);

                List<string> snapPnList = new List<string>();
                // Each condition with a "PN" result joins the part number and that value at a
                // single seam. For example, "ABC_" and "_01" give "ABC01". The pair is skipped if
                // either side is empty, and an empty condition list adds no numbers.
                if (tableEnt.Condition != null)
                {
                    foreach (ConditionResult cRst in tableEnt.Condition)
                    {
                        var kValue = cRst.Results.Where(p => p.Key == "PN").FirstOrDefault();
                        if (kValue != null)
                        {
                            string sValue = kValue.Value;
                            if (!string.IsNullOrEmpty(returnValueParser.AssistantInfo.PartNumber) && !string.IsNullOrEmpty(sValue))
                            {
                                snapPnList.Add(returnValueParser.AssistantInfo.PartNumber.TrimEnd('_') + sValue.TrimStart('_'));
                            }
                        }
                    }
                }
                else
                {
                    // Without conditions, the plain part number is used even when it is empty.
                    snapPnList.Add(returnValueParser.AssistantInfo.PartNumber);
                }
                GenDrawingNumber(snapPnList, computePNAndSnap);

                bomVar.GenComputePartNumberCodeSnap(computePNAndSnap, "", null);

                // Associated ranges of the part info are compiled into the same part-info
                // function.
                CompileBomAssociateRange(assistiantInfo.DataConfigableRang, computePNAndSnap);

                string drawingName = GetRangeConfigByFindName("Drawing").RangeFullInfo.Name;
                // A row with no condition table compiles only the first drawing, if there is one,
                // straight into the part-info function. The other drawings in the list get no
                // code.
                if (compileTableRsult.IsNoConditionTable)
                {
                    if (assistiantInfo.PartDrawingList != null && assistiantInfo.PartDrawingList.Count > 0)
                    {
                        DrawingInfoBase drawing = assistiantInfo.PartDrawingList[0]; 
                        CompileDrawingInfo<DrawingInfoBase>(drawing, drawingName, computePNAndSnap); 
                        CompileBomAssociateRange(drawing.DataConfigableRang, computePNAndSnap); 
                    }
                }
                else
                {
                    // Otherwise the drawing compiler returns functions keyed by if/else key value
                    // and named with the SetDrawingPartInfo prefix; DRAWING_NOT_MATCH is passed to
                    // it.
                    CompileForDrawingEntitySeem<DrawingInfoBase> ifelseGen = new CompileForDrawingEntitySeem<DrawingInfoBase>(drawingName, EnumBomTableComputeResult.DRAWING_NOT_MATCH);
                    ifelseGen.FunPrefix = "SetDrawingPartInfo";
                    var funcCompiles = ifelseGen.Compile(assistiantInfo.PartDrawingList, compileTableRsult.PartInfoFunction.Body);

                    foreach (var item in funcCompiles)
                    {
                        ClassObject.AddFucntion(item.Value);
                        // Drawings are matched to a function by comparing their if/else key value,
                        // read as a string, with the dictionary key. Only the first match is
                        // annotated and compiled. A key with no match leaves its function as the
                        // compiler returned it.
                        List<DrawingInfoBase> drawList = assistiantInfo.PartDrawingList.Where(drawingInfo => ifelseGen.IfElseKey.FetchValue(drawingInfo) as string == item.Key).ToList();
                        if (drawList.Count > 0)
                        {
                            item.Value.Annotation=new VBStatementAnnotation(
                                new GenAnnotationInfoForEntity(drawingName, drawList[0]).GenAnnotation());
                            CompileDrawingInfo<DrawingInfoBase>(drawList[0], drawingName,
                                                                    item.Value);
                            CompileBomAssociateRange(drawList[0].DataConfigableRang, item.Value);
                        }

                    }
                }
            }
        }


        #region 未使用代码

        /// <summary>
        /// Reads a property through reflection with the GetProperty and Public binding flags,
        /// passing no binder, no index and no culture.
        /// </summary>
        private object GetPropValue(object fileInfo, PropertyInfo propInfo)
        {
            return propInfo.GetValue(fileInfo, BindingFlags.GetProperty | BindingFlags.Public, null, null, null);
        }

        /// <summary>
        /// Builds a name from the prefix and the row range. For example, prefix "Set" with X 4 and
        /// Y 9 gives "SetR4ToR9".
        /// </summary>
        private static string GetFunctionName(string funcPriex, EntityBase entity)
        {
            return string.Format("{0}R{1}ToR{2}", funcPriex, entity.RowRange.X.ToString(), entity.RowRange.Y.ToString());
        }
        #endregion
    }
}

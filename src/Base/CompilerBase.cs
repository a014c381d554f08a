using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// The parts of a run-item class that every workbook type compiles the same way.
    /// </summary>
    public abstract class CompilerBase
    {
        private readonly List<string> _inputVariables = new List<string>();

        public string CANo { get; set; }

        public string FileType { get; set; }

        public Dictionary<string, EpdRangeInfoDto> RangeConfigList { get; set; }

        /// <summary>
        /// The properties that the run item outputs.
        /// </summary>
        public List<string> DbPropertyList { get; set; }

        public bool IsBlock { get; set; }

        protected VBClass ClassObject { get; set; }

        /// <summary>
        /// The fields of the class: the input and internal parameters.
        /// </summary>
        protected List<string> AllVariables { get; } = new List<string>();

        /// <summary>
        /// Returns the VB source of the class.
        /// </summary>
        public abstract string Compile();

        /// <summary>
        /// A cell as VB: a number or a variable stays bare, "V:x" is the expression x, anything
        /// else is a quoted string.
        /// </summary>
        public static string ToVBValue(string value, List<string> variables)
        {
            if (value.StartsWith("V:"))
            {
                return value.Substring(2);
            }
            bool isNumber = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            return isNumber || (variables != null && variables.Contains(value)) ? value : Quote(value);
        }

        public static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Names the class CANo and declares a field per input and internal parameter.
        /// </summary>
        protected void Initialize(FileEntity file)
        {
            ClassObject.Name = CANo;
            _inputVariables.AddRange(file.GetEntityListFromCache<InputParameterEntity>(
                file.GetRangeConfigByFindName("Input")).Select(p => p.Data["Name"]));
            AllVariables.AddRange(_inputVariables);
            AllVariables.AddRange(file.GetEntityListFromCache<InternalParameterEntity>(
                file.GetRangeConfigByFindName("Internal")).Select(p => p.Data["Name"]));
            AllVariables.ForEach(ClassObject.AddField);
        }

        protected void GenSetInputParameterFunc()
        {
            VBFunction function = AddFunction("SetInputParameter", true, null);
            function.Parameters = "ByVal paraList As Dictionary(Of String, Object)";
            _inputVariables.ForEach(p => function.AddStatement(new VBStatementConst(p + " = paraList(" + Quote(p) + ")")));
        }

        /// <summary>
        /// Sets the Name column to YValue where column X equals XValue.
        /// </summary>
        protected VBFunction CompileXYTable(List<XYTableEntity> entities)
        {
            VBFunction function = AddFunction("ComputeXYTable", false, null);
            foreach (var entity in entities)
            {
                function.AddStatement(new VBStatementConst("If " + entity.Data["X"] + " = " + Value(entity, "XValue")
                    + " Then " + entity.Data["Name"] + " = " + Value(entity, "YValue")));
            }
            return function;
        }

        protected VBFunction CompileFormula(List<FormulaEntity> entities)
        {
            VBFunction function = AddFunction("ComputeFormula", false, null);
            entities.ForEach(p => function.AddStatement(new VBStatementConst(p.Data["Name"] + " = " + p.Data["Formula"])));
            return function;
        }

        protected void GenComputInternalPara(VBFunction[] functions)
        {
            VBFunction function = AddFunction("ComputeInternalPara", true, null);
            foreach (var called in functions)
            {
                function.AddStatement(new VBStatementConst(called.Name + "()"));
            }
        }

        /// <summary>
        /// Returns the Message of the first Condition that does not hold, else "".
        /// </summary>
        protected void CompileLimitation(List<LimitationEntity> entities)
        {
            VBFunction function = AddFunction("CheckLimitation", true, "String");
            foreach (var entity in entities)
            {
                function.AddStatement(new VBStatementConst("If Not (" + entity.Data["Condition"] + ") Then Return "
                    + Value(entity, "Message")));
            }
            function.AddStatement(new VBStatementConst("Return \"\""));
        }

        protected void SaveAllParaList(VBFunction function)
        {
            AllVariables.ForEach(p => function.AddStatement(new VBStatementConst("SaveParaList(" + Quote(p) + ", " + p + ")")));
        }

        /// <summary>
        /// The configurable ranges (IsFix 0) attached to the range.
        /// </summary>
        protected List<EpdRangeInfoDto> GetAssociateConfigableRange(string associateRange)
        {
            return RangeConfigList.Values.Where(p => p.RangeFullInfo.AssociateRange == associateRange
                && p.RangeFullInfo.IsFix == 0).ToList();
        }

        /// <summary>
        /// Sets each cell of the entities as a property of the run item.
        /// </summary>
        protected void CompileFormulaAssociate(List<ConfigableEntity> entities, EpdRangeInfoDto rangeConfig, VBFunction function)
        {
            foreach (var entity in entities)
            {
                function.AddStatement(new VBStatementAnnotation(
                    new GenAnnotationInfoForEntity(rangeConfig.RangeFullInfo.Name, entity).GenAnnotation()));
                foreach (var cell in entity.Data)
                {
                    function.AddStatement(new VBStatementConst("SetProperty(" + Quote(cell.Key) + ", "
                        + ToVBValue(cell.Value, AllVariables) + ")"));
                }
            }
        }

        protected void GenOutputProertyListFunction()
        {
            VBFunction function = AddFunction("GetOutputPropertyList", true, "List(Of String)");
            function.AddStatement(new VBStatementConst("Return New List(Of String) From {"
                + string.Join(", ", DbPropertyList.Select(Quote)) + "}"));
        }

        protected EpdRangeInfoDto GetRangeConfigByFindName(string findName)
        {
            return RangeConfigList.Values.FirstOrDefault(p => p.RangeFullInfo.FindName == findName);
        }

        protected void GenDrawingNumber(List<string> partNumbers, VBFunction function)
        {
            partNumbers.ForEach(p => function.AddStatement(new VBStatementConst("AddDrawingNumber(" + Quote(p) + ")")));
        }

        /// <summary>
        /// Sets the cells of the attached configurable ranges, if any, as properties of the item.
        /// </summary>
        protected void CompileBomAssociateRange(Dictionary<string, ConfigableEntity> ranges, VBFunction function)
        {
            foreach (var entity in ranges?.Values ?? Enumerable.Empty<ConfigableEntity>())
            {
                new VBBomItem().GenSetProperties(function, entity);
            }
        }

        /// <summary>
        /// Sets the drawing's cells but its Condition as properties of the item.
        /// </summary>
        protected void CompileDrawingInfo<T>(T drawing, string name, VBFunction function) where T : EntityBase
        {
            new VBBomItem().GenSetProperties(function, drawing, "Condition");
        }

        private string Value(EntityBase entity, string column)
        {
            return ToVBValue(entity.Data[column], AllVariables);
        }

        /// <summary>
        /// Adds a public Sub, or a Function where a return type is given, to the class.
        /// </summary>
        private VBFunction AddFunction(string name, bool isOverride, string returnType)
        {
            var function = new VBFunction(name) { IsPublic = true, IsOverride = isOverride, IsSub = returnType == null, ReturnType = returnType };
            ClassObject.AddFucntion(function);
            return function;
        }
    }
}

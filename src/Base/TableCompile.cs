using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// The BomItem variable of a compiled table row.
    /// </summary>
    public class VBBomItem
    {
        public string Name { get; set; } = "bomItem";

        /// <summary>
        /// Adds the item to the run item's sub-parts; the line starts with the indent, and the
        /// last argument is not used.
        /// </summary>
        public void GenComputePartNumberCodeSnap(VBFunction function, string indent, object tag)
        {
            function.AddStatement(new VBStatementConst(indent + "AddSubPart(" + Name + ")"));
        }

        /// <summary>
        /// Sets each cell of the entity, but for the columns left out, as a property of the item.
        /// </summary>
        public void GenSetProperties(VBFunction function, EntityBase entity, params string[] leftOut)
        {
            foreach (var cell in entity.Data.Where(p => !leftOut.Contains(p.Key)))
            {
                function.AddStatement(new VBStatementConst(Name + ".Properties(" + CompilerBase.Quote(cell.Key) + ") = "
                    + CompilerBase.ToVBValue(cell.Value, null)));
            }
        }
    }

    /// <summary>
    /// The comment that names an entity: its range, its rows and its cells.
    /// </summary>
    public class GenAnnotationInfoForEntity
    {
        private readonly string _name;
        private readonly EntityBase _entity;

        public GenAnnotationInfoForEntity(string name, EntityBase entity)
        {
            _name = name;
            _entity = entity;
        }

        /// <summary>
        /// Like "R11ToR12" for rows 11 to 12.
        /// </summary>
        public static string RowRangeName(EntityBase entity)
        {
            return "R" + entity.RowRange.X + "ToR" + entity.RowRange.Y;
        }

        public string GenAnnotation()
        {
            return _name + " " + RowRangeName(_entity) + ": " + string.Join(" ", _entity.Data.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// What a table row's conditions give, taken from its first part row.
    /// </summary>
    public class TableEntityReturnValueParser<T> where T : PartInfoBase
    {
        public TableEntityReturnValueParser(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The part-info range's name, which names the row's function.
        /// </summary>
        public string Name { get; }

        public bool IsDeleteId { get; set; }

        /// <summary>
        /// The row's first part row; null for a DeleteId row.
        /// </summary>
        public T AssistantInfo { get; set; }

        /// <summary>
        /// The part number joined with the condition's PN, the underscores at the join trimmed;
        /// null when either is missing.
        /// </summary>
        public string GetPartNumber(ConditionResult condition)
        {
            string pn = condition.Results.FirstOrDefault(p => p.Key == "PN")?.Value;
            string partNumber = AssistantInfo.PartNumber;
            return string.IsNullOrEmpty(partNumber) || pn == null ? null : partNumber.TrimEnd('_') + pn.TrimStart('_');
        }
    }

    /// <summary>
    /// Compiles a table row into a function of the class, called from the owner function.
    /// </summary>
    public class CompileForTableEntitySeem<T> where T : TableEntityBase
    {
        /// <param name="name">The table range's name.</param>
        public CompileForTableEntitySeem(string name)
        {
        }

        public VBClass ClassObject { get; set; }

        public List<string> VariableList { get; set; }

        public VBFunction OwnerFunct { get; set; }

        public TableEntityReturnValueParser<PartInfoBase> ResultValueParser { get; set; }

        /// <summary>
        /// Adds the row's function; a DeleteId row deletes its ID there, under its conditions,
        /// and is not compiled further.
        /// </summary>
        public CompileForTableEntityResult Compile(T entity)
        {
            var function = new VBFunction(ResultValueParser.Name + GenAnnotationInfoForEntity.RowRangeName(entity))
            {
                IsPublic = true,
                IsSub = true
            };
            ClassObject.AddFucntion(function);
            OwnerFunct.AddStatement(new VBStatementConst(function.Name + "()"));
            if (ResultValueParser.IsDeleteId)
            {
                string delete = "DeleteSubPart(" + CompilerBase.Quote(entity.Data["ID"]) + ")";
                function.Body.AddRange(VBStatementConst.IfElse(
                    (entity.Condition ?? new List<ConditionResult>()).Select(p => (p.Condition, delete)),
                    entity.Condition == null ? delete : null));
            }
            return new CompileForTableEntityResult(entity, ResultValueParser)
            {
                PartInfoFunction = function,
                IsContinueCompile = !ResultValueParser.IsDeleteId,
                IsNoConditionTable = entity.Condition == null,
                TableTypeDictionary = entity.Data
            };
        }
    }

    /// <summary>
    /// A compiled table row: its function and what the rest of its compile needs.
    /// </summary>
    public class CompileForTableEntityResult
    {
        private readonly TableEntityBase _entity;
        private readonly TableEntityReturnValueParser<PartInfoBase> _parser;

        public CompileForTableEntityResult(TableEntityBase entity, TableEntityReturnValueParser<PartInfoBase> parser)
        {
            _entity = entity;
            _parser = parser;
        }

        public VBFunction PartInfoFunction { get; set; }

        public string Id { get; set; }

        public bool IsContinueCompile { get; set; }

        public bool IsNoConditionTable { get; set; }

        /// <summary>
        /// The table row's cells.
        /// </summary>
        public Dictionary<string, string> TableTypeDictionary { get; set; }

        /// <summary>
        /// Declares the item with its Id and part number, then its part number under each
        /// condition.
        /// </summary>
        public void GenPNAssginment()
        {
            if (!IsContinueCompile)
            {
                return;
            }
            string bom = new VBBomItem().Name;
            PartInfoFunction.AddStatement(new VBStatementConst("Dim " + bom + " As New BomItem()"));
            if (Id != null)
            {
                PartInfoFunction.AddStatement(new VBStatementConst(bom + ".Id = " + CompilerBase.Quote(Id)));
            }
            PartInfoFunction.AddStatement(new VBStatementConst(bom + ".PartNumber = " + CompilerBase.Quote(_parser.AssistantInfo.PartNumber)));
            if (!IsNoConditionTable)
            {
                PartInfoFunction.Body.AddRange(VBStatementConst.IfElse(_entity.Condition.Select(p => (p.Condition,
                    _parser.GetPartNumber(p) is string pn ? bom + ".PartNumber = " + CompilerBase.Quote(pn) : null)), null));
            }
        }
    }

    /// <summary>
    /// Compiles the cells of a part row that no other step compiles.
    /// </summary>
    public class CompileForLeftMostEntityOfPartInfo<T> where T : PartInfoBase
    {
        /// <param name="name">The part-info range's name.</param>
        public CompileForLeftMostEntityOfPartInfo(string name)
        {
        }

        public VBBomItem BomVariable { get; set; }

        public VBFunction OwnerFunction { get; set; }

        /// <summary>
        /// The table row's cells.
        /// </summary>
        public Dictionary<string, string> TableTypeDictionary { get; set; }

        public void Compile(T part)
        {
            BomVariable.GenSetProperties(OwnerFunction, part, "ID", "PartNumber", "ParaTo");
        }
    }

    /// <summary>
    /// Compiles the drawings of a part row with conditions: one function per drawing condition.
    /// </summary>
    public class CompileForDrawingEntitySeem<T> where T : EntityBase
    {
        private readonly EnumBomTableComputeResult _notMatch;

        /// <param name="name">The drawing range's name.</param>
        /// <param name="notMatch">The result when no drawing's condition holds.</param>
        public CompileForDrawingEntitySeem(string name, EnumBomTableComputeResult notMatch)
        {
            _notMatch = notMatch;
        }

        public string FunPrefix { get; set; }

        /// <summary>
        /// The column that keys the drawings.
        /// </summary>
        public IfElseKey IfElseKey { get; } = new IfElseKey("Condition");

        /// <summary>
        /// Makes a function per drawing key and calls the first whose key holds from the body,
        /// else reports the not-matched result; drawings without a key are left out.
        /// </summary>
        public Dictionary<string, VBFunction> Compile(List<T> drawings, List<VBStatementConst> body)
        {
            string bom = new VBBomItem().Name;
            var functions = new Dictionary<string, VBFunction>();
            foreach (T drawing in drawings)
            {
                if (IfElseKey.FetchValue(drawing) is string key && !functions.ContainsKey(key))
                {
                    functions.Add(key, new VBFunction(FunPrefix + GenAnnotationInfoForEntity.RowRangeName(drawing))
                    {
                        IsPublic = true,
                        IsSub = true,
                        Parameters = "ByVal " + bom + " As BomItem"
                    });
                }
            }
            body.AddRange(VBStatementConst.IfElse(functions.Select(p => (p.Key, p.Value.Name + "(" + bom + ")")),
                "Result = " + nameof(EnumBomTableComputeResult) + "." + _notMatch));
            return functions;
        }
    }

    /// <summary>
    /// A column whose cell keys an entity.
    /// </summary>
    public class IfElseKey
    {
        public IfElseKey(string column)
        {
            Column = column;
        }

        public string Column { get; }

        /// <summary>
        /// The entity's cell of the column, or null when it is empty.
        /// </summary>
        public object FetchValue(EntityBase entity)
        {
            return entity.Data.TryGetValue(Column, out string value) ? value : null;
        }
    }
}

using System.Collections.Generic;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    /// <summary>
    /// A Visual Basic class with its imports, fields and functions.
    /// </summary>
    public class VBClass
    {
        private readonly List<string> _usings = new List<string>();
        private readonly List<string> _fields = new List<string>();
        private readonly List<VBFunction> _functions = new List<VBFunction>();

        public string Name { get; set; }

        public string Namespace { get; set; }

        public string BaseClass { get; set; }

        public bool IsPublic { get; set; }

        /// <summary>
        /// Makes the class report itself as a block run item.
        /// </summary>
        public bool IsBlock { get; set; }

        public void AddUsing(string name)
        {
            _usings.Add(name);
        }

        /// <summary>
        /// Declares a public field of type Object.
        /// </summary>
        public void AddField(string name)
        {
            _fields.Add(name);
        }

        public void AddFucntion(VBFunction function)
        {
            _functions.Add(function);
        }

        public string GenCode()
        {
            var code = new StringBuilder();
            _usings.ForEach(p => code.AppendLine("Imports " + p));
            code.AppendLine().AppendLine("Namespace " + Namespace);
            code.AppendLine("    " + (IsPublic ? "Public " : "") + "Class " + Name);
            code.AppendLine("        Inherits " + BaseClass);
            _fields.ForEach(p => code.AppendLine("        Public " + p + " As Object"));
            if (IsBlock)
            {
                var isBlock = new VBFunction("IsBlock") { IsPublic = true, IsOverride = true, ReturnType = "Boolean" };
                isBlock.AddStatement(new VBStatementConst("Return True"));
                code.Append(isBlock.GenCode("        "));
            }
            _functions.ForEach(p => code.Append(p.GenCode("        ")));
            return code.AppendLine("    End Class").AppendLine("End Namespace").ToString();
        }
    }

    /// <summary>
    /// A Sub or Function, with its annotation written as a comment line above it.
    /// </summary>
    public class VBFunction
    {
        public VBFunction(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsPublic { get; set; }

        public bool IsOverride { get; set; }

        public bool IsSub { get; set; }

        /// <summary>
        /// The parameters as written between the parentheses.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// The return type of a Function.
        /// </summary>
        public string ReturnType { get; set; }

        public List<VBStatementConst> Body { get; } = new List<VBStatementConst>();

        public VBStatementAnnotation Annotation { get; set; }

        public void AddStatement(VBStatementConst statement)
        {
            Body.Add(statement);
        }

        public string GenCode(string indent)
        {
            var code = new StringBuilder();
            if (Annotation != null)
            {
                code.AppendLine(indent + Annotation.Code);
            }
            string kind = IsSub ? "Sub" : "Function";
            code.AppendLine(indent + (IsPublic ? "Public " : "Private ") + (IsOverride ? "Overrides " : "") + kind + " "
                + Name + "(" + Parameters + ")" + (IsSub ? "" : " As " + ReturnType));
            Body.ForEach(p => code.AppendLine(indent + "    " + p.Code));
            return code.AppendLine(indent + "End " + kind).ToString();
        }
    }

    /// <summary>
    /// One line of code as written.
    /// </summary>
    public class VBStatementConst
    {
        public VBStatementConst(string code)
        {
            Code = code;
        }

        public string Code { get; }

        /// <summary>
        /// An If/ElseIf chain with a line (or none) under each condition and the else line, when
        /// given, where none holds; only the else line when there are no conditions.
        /// </summary>
        public static List<VBStatementConst> IfElse(IEnumerable<(string Condition, string Line)> branches, string elseLine)
        {
            var lines = new List<string>();
            foreach (var branch in branches)
            {
                lines.Add((lines.Count == 0 ? "If " : "ElseIf ") + branch.Condition + " Then");
                if (branch.Line != null)
                {
                    lines.Add("    " + branch.Line);
                }
            }
            if (lines.Count == 0)
            {
                lines.Add(elseLine);
            }
            else
            {
                lines.AddRange(elseLine == null ? new[] { "End If" } : new[] { "Else", "    " + elseLine, "End If" });
            }
            return lines.FindAll(p => p != null).ConvertAll(p => new VBStatementConst(p));
        }
    }

    /// <summary>
    /// A comment line.
    /// </summary>
    public class VBStatementAnnotation : VBStatementConst
    {
        public VBStatementAnnotation(string text)
            : base("' " + text)
        {
        }
    }
}

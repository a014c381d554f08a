using System.Collections.Generic;
using System.Drawing;

namespace Jalnovik.EDS.ExcelAddIn.DataEntityBase
{
    /// <summary>
    /// One entity of a range: its rows (X first, Y last) and its non-empty cells by column header.
    /// </summary>
    public class EntityBase
    {
        public Point RowRange { get; set; }

        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The cell of the column, or null when it is empty.
        /// </summary>
        protected string Get(string column)
        {
            return Data.TryGetValue(column, out string value) ? value : null;
        }
    }

    /// <summary>
    /// A row of a configurable range (IsFix 0).
    /// </summary>
    public class ConfigableEntity : EntityBase
    {
    }

    public class TitleCAEntity : EntityBase
    {
        public string Expand => Get("Expand");
    }

    public class InputParameterEntity : EntityBase
    {
    }

    public class InternalParameterEntity : EntityBase
    {
    }

    public class LimitationEntity : EntityBase
    {
    }

    public class FormulaEntity : EntityBase
    {
    }

    public class XYTableEntity : EntityBase
    {
    }

    public class PartInfoBase : EntityBase
    {
        public string PartNumber => Get("PartNumber");

        public string ParaTo => Get("ParaTo");

        public List<DrawingInfoBase> PartDrawingList { get; set; }

        /// <summary>
        /// The first entity of each configurable range attached to this part, by range name.
        /// </summary>
        public Dictionary<string, ConfigableEntity> DataConfigableRang { get; set; }
    }

    public class DrawingInfoBase : EntityBase
    {
        /// <summary>
        /// The first entity of each configurable range attached to this drawing, by range name.
        /// </summary>
        public Dictionary<string, ConfigableEntity> DataConfigableRang { get; set; }
    }

    /// <summary>
    /// A row of the table of sub-parts, with its sub-rows, conditions and part rows.
    /// </summary>
    public class TableEntityBase : EntityBase
    {
        public string TableType => Get("TableType");

        public List<TableEntityBase> SubEntityList { get; set; }

        public List<PartInfoBase> PartInfoList { get; set; }

        /// <summary>
        /// Null for a row without conditions.
        /// </summary>
        public List<ConditionResult> Condition { get; set; }
    }

    /// <summary>
    /// A condition of a table row and the cells that apply when it holds.
    /// </summary>
    public class ConditionResult
    {
        public string Condition { get; set; }

        public List<ConditionResultItem> Results { get; set; } = new List<ConditionResultItem>();
    }

    public class ConditionResultItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}

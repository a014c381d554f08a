using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// Reads the entities of one configured range: the first row holds the headers, a row whose
    /// first cell is filled starts an entity and any other row extends the last one.
    /// </summary>
    public class DataReaderBase<T> where T : EntityBase, new()
    {
        public DataReaderBase(EpdRangeInfoDto config)
        {
            Config = config;
        }

        protected EpdRangeInfoDto Config { get; }

        /// <summary>
        /// The entity of the row being read.
        /// </summary>
        protected T TempRowEntity { get; private set; }

        public List<T> Read()
        {
            var info = Config.RangeFullInfo;
            var rows = FileData.Instance.Workbook.Worksheet(info.SheetName).Range(info.Address).Rows().ToList();
            var headers = rows[0].Cells().Select(c => c.GetString()).ToList();
            var list = new List<T>();
            foreach (var row in rows.Skip(1))
            {
                TempRowEntity = new T { RowRange = new Point(row.RowNumber(), row.RowNumber()) };
                for (int i = 0; i < headers.Count; i++)
                {
                    string value = row.Cell(i + 1).GetString();
                    if (value != "")
                    {
                        TempRowEntity.Data[headers[i]] = value;
                    }
                }
                ReadRow(list, row.Cell(1).GetString() != "");
            }
            return list;
        }

        /// <summary>
        /// Takes the row being read into the list.
        /// </summary>
        protected virtual void ReadRow(List<T> list, bool startsEntity)
        {
            if (startsEntity)
            {
                list.Add(TempRowEntity);
            }
            else if (list.Count > 0)
            {
                Extend(list[list.Count - 1]);
            }
        }

        /// <summary>
        /// Makes the entity's rows reach down to the row being read.
        /// </summary>
        protected void Extend(EntityBase entity)
        {
            entity.RowRange = new Point(entity.RowRange.X, TempRowEntity.RowRange.Y);
        }
    }

    /// <summary>
    /// Reads table rows: a row with an empty first cell but a table type of its own is a sub-row,
    /// and a row with a Condition cell adds a condition to the current row or sub-row.
    /// </summary>
    public abstract class DataReaderBaseForCondition<T> : DataReaderBase<T> where T : TableEntityBase, new()
    {
        private TableEntityBase _current;

        protected DataReaderBaseForCondition(EpdRangeInfoDto config)
            : base(config)
        {
        }

        /// <summary>
        /// The table type of the row being read.
        /// </summary>
        protected abstract string GetTableType();

        protected override void ReadRow(List<T> list, bool startsEntity)
        {
            if (startsEntity)
            {
                _current = TempRowEntity;
            }
            else if (list.Count == 0)
            {
                return;
            }
            else if (!string.IsNullOrEmpty(GetTableType()))
            {
                var parent = list[list.Count - 1];
                parent.SubEntityList ??= new List<TableEntityBase>();
                parent.SubEntityList.Add(TempRowEntity);
                _current = TempRowEntity;
            }
            else
            {
                Extend(_current);
            }
            base.ReadRow(list, startsEntity);
            if (TempRowEntity.Data.TryGetValue("Condition", out string condition))
            {
                _current.Condition ??= new List<ConditionResult>();
                _current.Condition.Add(new ConditionResult
                {
                    Condition = condition,
                    Results = TempRowEntity.Data.Where(p => p.Key != "Condition")
                        .Select(p => new ConditionResultItem { Key = p.Key, Value = p.Value }).ToList()
                });
            }
        }
    }
}

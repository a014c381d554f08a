// Stand-in for the EPD file library, which cannot be had here: an .xlsx file read with ClosedXML
// takes the place of the live Excel workbook.
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Velririx.EDS.EPD.File.Data
{
    /// <summary>
    /// The open workbook with its range configurations.
    /// </summary>
    public class FileData
    {
        public static FileData Instance { get; } = new FileData();

        public XLWorkbook Workbook { get; private set; }

        /// <summary>
        /// The rows of the RangeConfig sheet, keyed by Name.
        /// </summary>
        public Dictionary<string, EpdRangeInfoDto> RangeConfigInfoCollections { get; private set; }

        /// <summary>
        /// The workbook's Category document property.
        /// </summary>
        public string FileType { get; set; }

        public void Open(string path)
        {
            Workbook = new XLWorkbook(path);
            FileType = Workbook.Properties.Category;
            RangeConfigInfoCollections = new Dictionary<string, EpdRangeInfoDto>();
            var rows = Workbook.Worksheet("RangeConfig").RangeUsed().Rows().ToList();
            var headers = rows[0].Cells().Select(c => c.GetString()).ToList();
            foreach (var row in rows.Skip(1))
            {
                string Cell(string header) => row.Cell(headers.IndexOf(header) + 1).GetString();
                var info = new EpdRangeFullInfoDto
                {
                    Name = Cell("Name"),
                    FindName = Cell("FindName"),
                    SheetName = Cell("SheetName"),
                    Address = Cell("Address"),
                    AssociateRange = Cell("AssociateRange"),
                    IsFix = Cell("IsFix") == "" ? 1 : int.Parse(Cell("IsFix")),
                    ReaderClass = Cell("ReaderClass")
                };
                RangeConfigInfoCollections[info.Name] = new EpdRangeInfoDto { RangeFullInfo = info };
            }
        }
    }
}

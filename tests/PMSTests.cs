/*
 * Tests the PMS reading, saving and compiling jobs against the sample workbook PMS100.xlsx. Every
 * test works through the static FileData.Instance, which the constructor reopens from disk before
 * each test. Some tests edit the workbook or its range configuration in memory before reading, so
 * each one sees only its own edits. Read fills a fresh PMSEntity from that shared instance, and
 * PMSDbDataSaver compiles the same data into the source of a run item class.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using Jalnovik.EDS.ExcelAddIn.Business.PMS;
using Velririx.EDS.EPD.File.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalnovik.EDS.ExcelAddIn.Tests
{
    /// <summary>
    /// The jobs of the PMS part on the sample workbook, and the rules that they rest on.
    /// </summary>
    public class PMSTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so reopening here discards the
        /// edits made by the previous test.
        /// </summary>
        public PMSTests()
        {
            FileData.Instance.Open("PMS100.xlsx");
        }

        [Fact]
        public void ReadsTheWorkbook()
        {
            // ReaderTest runs on an entity that ReadSheetInfo has already filled.
            var pms = Read();
            pms.ReaderTest();
            Assert.Equal("PMS100", pms.Title.Data["Title"]);
            Assert.Equal("Y", pms.TitleId.Expand);
            Assert.Equal(new[] { "D", "L" }, pms.InputParameters.Select(p => p.Data["Name"]));
            Assert.Equal(new[] { "AREA", "K" }, pms.InternalParameters.Select(p => p.Data["Name"]));
            Assert.Equal("D * L", pms.FormulaList.Single().Data["Formula"]);
            Assert.Equal("D > 0", pms.LimitationList.Single().Data["Condition"]);
            Assert.Equal("10", pms.XyTableEntities.Single().Data["XValue"]);
            Assert.Equal(5, pms.TableEntityList.Count);
            var conditional = pms.TableEntityList[1];
            // A row range runs from X to Y, so this conditional table row covers sheet rows 13 and
            // 14.
            Assert.Equal(new Point(13, 14), conditional.RowRange);
            Assert.Equal(new[] { "D < 10", "D >= 10" }, conditional.Condition.Select(p => p.Condition));
            // The second condition, "D >= 10", carries the cell value "_02" for the PN key.
            Assert.Equal("_02", conditional.Condition[1].Results.Single(p => p.Key == "PN").Value);
            var part = conditional.PartInfoList.Single();
            Assert.Equal("Brass", part.DataConfigableRang["Material"].Data["Material"]);
            Assert.Equal(new[] { "DWG-2", "DWG-3" }, part.PartDrawingList.Select(p => p.Data["Drawing"]));
            Assert.Equal("1:2", part.PartDrawingList[0].DataConfigableRang["Scale"].Data["Scale"]);
            var parent = pms.TableEntityList[2];
            var sub = parent.SubEntityList.Single();
            // The parent row has no part rows of its own; its part sits on its sub-row.
            Assert.Null(parent.PartInfoList);
            Assert.Equal(("3", "with sub"), (sub.Data["ID"], sub.Data["Remark"]));
            Assert.Equal("SUB1", sub.PartInfoList.Single().PartNumber);
        }

        [Fact]
        public void SubRowsOfARowWithoutRemarkGetNone()
        {
            // Data keeps only non-empty cells, so once C15 is blanked the sub-row still has ID "3"
            // but no Remark key at all.
            FileData.Instance.Workbook.Worksheet("PMS").Cell("C15").Value = "";
            var sub = Read().TableEntityList[2].SubEntityList.Single();
            Assert.Equal("3", sub.Data["ID"]);
            Assert.False(sub.Data.ContainsKey("Remark"));
        }

        [Fact]
        public void RangesNotConfiguredGiveNullOrEmptyLists()
        {
            // The two missing ranges fail in different ways: the input list becomes null, while
            // the XY table list becomes empty.
            FileData.Instance.RangeConfigInfoCollections.Remove("Input");
            FileData.Instance.RangeConfigInfoCollections.Remove("XYTable");
            var pms = Read();
            Assert.Null(pms.InputParameters);
            Assert.Empty(pms.XyTableEntities);
        }

        [Fact]
        public void AttachedRangeOnAnotherSheetIsRefused()
        {
            // Moving the Material range off the sheet of the range it attaches to must make
            // reading throw.
            FileData.Instance.RangeConfigInfoCollections["Material"].RangeFullInfo.SheetName = "RangeConfig";
            Assert.Throws<InvalidOperationException>(() => Read());
        }

        [Fact]
        public void SavesAndLoadsTheWholeEntity()
        {
            string file = Path.GetTempFileName();
            var pms = Read();
            pms.Serialize(file);
            var loaded = pms.Deserialize(file);
            // The part spans rows 13 to 15, which reaches past its table row's 13 to 14.
            Assert.Equal(new Point(13, 15), loaded.TableEntityList[1].PartInfoList[0].RowRange);
            // Comparing the JSON of both objects checks that every serialized member survives the
            // round trip, not just the row range above.
            Assert.Equal(JsonSerializer.Serialize(pms), JsonSerializer.Serialize(loaded));
            File.Delete(file);
        }

        [Fact]
        public void CompilesTheSampleIntoItsRunItemClass()
        {
            var manager = new PMSDbDataSaver { PCNo = "PMS100" }.CompileManager;
            manager.IsBlock = true;
            // Each line is trimmed, so the fragments below match whatever indentation the compiler
            // writes.
            string code = string.Join("\n", manager.Compile().Split('\n').Select(p => p.Trim()));
            string[] expected =
            {
                "Public Class PMS100\nInherits PMSRunItem\nPublic D As Object\nPublic L As Object\nPublic AREA As Object\nPublic K As Object\n"
                    + "Public Overrides Function IsBlock() As Boolean",
                "SaveParaList(\"K\", K)\n' Unit R9ToR9: Unit=mm\nSetProperty(\"Unit\", \"mm\")\n"
                    + "PartInfoR12ToR12()\nPartInfoR13ToR14()\nPartInfoR16ToR16()\nPartInfoR17ToR17()\nEnd Sub",
                "D = paraList(\"D\")\nL = paraList(\"L\")\nEnd Sub",
                "If D = 10 Then K = 1",
                "AREA = D * L",
                "ComputeInternalPara()\nComputeXYTable()\nComputeFormula()",
                "If Not (D > 0) Then Return \"D must be positive\"\nReturn \"\"",
                "bomItem.Id = \"2\"\nbomItem.PartNumber = \"AB_\"\nIf D < 10 Then\nbomItem.PartNumber = \"AB01\"\n"
                    + "ElseIf D >= 10 Then\nbomItem.PartNumber = \"AB02\"\nEnd If\nbomItem.TempParams(\"A\") = D\n"
                    + "bomItem.TempParams(\"B\") = L*2\nbomItem.Properties(\"SCSNo\") = \"SCS-7\"\nAddDrawingNumber(\"AB01\")\n"
                    + "AddDrawingNumber(\"AB02\")\nAddSubPart(bomItem)\nbomItem.Properties(\"Material\") = \"Brass\"\n"
                    + "If L < 100 Then\nSetDrawingPartInfoR13ToR13(bomItem)\nElseIf L >= 100 Then\nSetDrawingPartInfoR14ToR15(bomItem)\n"
                    + "Else\nResult = EnumBomTableComputeResult.DRAWING_NOT_MATCH\nEnd If",
                "Public Sub SetDrawingPartInfoR13ToR13(ByVal bomItem As BomItem)\nbomItem.Properties(\"Drawing\") = \"DWG-2\"\n"
                    + "bomItem.Properties(\"Scale\") = \"1:2\"\nEnd Sub",
                "AddSubPart(bomItem)\nbomItem.Properties(\"Material\") = \"Steel\"\nbomItem.Properties(\"Drawing\") = \"DWG-1\"\n"
                    + "bomItem.Properties(\"Scale\") = \"1:1\"\nEnd Sub",
                "Public Sub PartInfoR17ToR17()\nIf D > 20 Then\nDeleteSubPart(\"4\")\nEnd If\nEnd Sub",
                "Return New List(Of String) From {\"Unit\", \"Material\", \"Scale\"}"
            };
            // Each fragment only has to appear somewhere in the code, so the fragments may come in
            // any order.
            Assert.All(expected, p => Assert.Contains(p, code));
            // These texts must not appear anywhere in the generated code.
            Assert.DoesNotContain("PartInfoR15", code);
            Assert.DoesNotContain("P500", code);
        }

        [Theory]
        [InlineData("", 1)]
        [InlineData(" y ", 1)]
        [InlineData("N", 0)]
        public void ExpandIsOneOnlyWhenBlankOrY(string expand, int expected)
        {
            // E2 holds the title's Expand cell. The cases expect 1 for blank and for " y " and 0
            // for "N", so surrounding spaces and letter case do not matter.
            FileData.Instance.Workbook.Worksheet("PMS").Cell("E2").Value = expand;
            var manager = new PMSDbDataSaver { PCNo = "PMS100" }.CompileManager;
            manager.Compile();
            Assert.Equal(expected, manager.Expand);
        }

        [Fact]
        public void OtherFileTypesAreRefused()
        {
            // Any category other than PMS_FILE_DESIGN must make compiling throw.
            FileData.Instance.FileType = "PMS_FILE_RUN";
            Assert.ThrowsAny<Exception>(() => new PMSDbDataSaver { PCNo = "PMS100" }.CompileManager.Compile());
        }

        [Fact]
        public void SaveCollectsTheReferencesAndReturnsTheClass()
        {
            var saver = new PMSDbDataSaver { PCNo = "PMS100" };
            string code = saver.Save();
            // The expected order lists the SCS references first and then the drawings.
            Assert.Equal(new[] { "SCS-1", "SCS-7", "SCS-5", "DWG-1", "DWG-2", "DWG-3", "DWG-4", "DWG-5" }, saver.RefList);
            Assert.Contains("Public Class PMS100", code);
            // Line endings are normalized so the check holds whatever line ending style the saver
            // writes.
            Assert.EndsWith("End Class\nEnd Namespace\n", code.ReplaceLineEndings("\n"));
        }

        /// <summary>
        /// The entity reads whatever FileData.Instance holds right now, edits included.
        /// </summary>
        private static PMSEntity Read()
        {
            var pms = new PMSEntity();
            pms.ReadSheetInfo();
            return pms;
        }
    }
}

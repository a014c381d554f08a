using System;
using System.IO;
using Jalnovik.EDS.ExcelAddIn.Business.PMS;
using Velririx.EDS.EPD.File.Data;

// Plays the host's part: opens the workbook and saves it through the editor.
FileData.Instance.Open(args[0]);
var saver = new PMSDbDataSaver { PCNo = Path.GetFileNameWithoutExtension(args[0]) };
string source = saver.Save();
Console.WriteLine("Expand: " + saver.CompileManager.Expand);
Console.WriteLine("References: " + string.Join(", ", saver.RefList));
Console.WriteLine(source);

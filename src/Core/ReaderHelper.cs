using System.IO;
using System.Text.Json;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    /// <summary>
    /// Saves objects to and loads them from JSON files.
    /// </summary>
    public static class ReaderHelper
    {
        public static void Serialize<T>(string file, T obj)
        {
            File.WriteAllText(file, JsonSerializer.Serialize(obj));
        }

        public static T Deserialize<T>(string file)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(file));
        }
    }
}

using System;
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class SerializationHelper
    {
        /// <summary>
        /// Splits "A>B,C>D" into its pairs: items on the item separator, each into key and value
        /// at the first pair separator.
        /// </summary>
        public static Dictionary<string, string> ParseParaTo(string text, string itemSeparator, string pairSeparator)
        {
            var pairs = new Dictionary<string, string>();
            foreach (string item in text.Split(itemSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] parts = item.Split(pairSeparator, 2, StringSplitOptions.TrimEntries);
                if (parts.Length < 2)
                {
                    throw new FormatException("\"" + item + "\" has no \"" + pairSeparator + "\".");
                }
                pairs[parts[0]] = parts[1];
            }
            return pairs;
        }
    }
}

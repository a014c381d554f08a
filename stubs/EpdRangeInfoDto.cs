// Stand-in for the platform service's contract DTOs, which cannot be had here: only the members
// that the add-in reads.
namespace Jalnovik.EGI.PlatformService.Contract.Dto
{
    /// <summary>
    /// The configuration of one named range of a workbook.
    /// </summary>
    public class EpdRangeInfoDto
    {
        public EpdRangeFullInfoDto RangeFullInfo { get; set; }
    }

    /// <summary>
    /// Where a range lies, what it attaches to and which reader class reads it.
    /// </summary>
    public class EpdRangeFullInfoDto
    {
        public string Name { get; set; }

        public string FindName { get; set; }

        public string SheetName { get; set; }

        /// <summary>
        /// Like "A10:E14"; the first row holds the column headers.
        /// </summary>
        public string Address { get; set; }

        public string AssociateRange { get; set; }

        /// <summary>
        /// 0 for a configurable range, 1 for a fixed one.
        /// </summary>
        public int IsFix { get; set; }

        /// <summary>
        /// Full name of the reader class; empty for the generic reader.
        /// </summary>
        public string ReaderClass { get; set; }
    }
}

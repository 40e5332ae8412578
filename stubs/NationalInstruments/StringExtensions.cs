// Stand-in for National Instruments' string helpers (namespace NationalInstruments.Restricted),
// which can't be had here. It holds only the extension that CsvLoaders calls.
namespace NationalInstruments.Restricted
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for an empty CSV cell.
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}

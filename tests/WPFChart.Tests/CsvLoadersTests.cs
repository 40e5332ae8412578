/*
 * Checks that CsvLoaders.LoadCalCsv reads a calibration table back. WriteCsv writes a temporary
 * file in the saved layout, and Load hands the loader sixteen empty slots by ref. The first test
 * expects magnetometer samples from every row, offsets from the first row only, blank cells as 0,
 * and untouched slots left empty. The second expects the load to fail on a bad header.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WPFChart;
using Xunit;

namespace WPFChart.Tests
{
    public class CsvLoadersTests
    {
        // The layout FileManagement.BuildCsv writes: six columns per IMU slot, the culture's list
        // separator after every cell, offsets on the first row only.
        private static string WriteCsv(string header, params double?[][] rows)
        {
            // Header and values both take the current culture's list separator, and the values use
            // its number format, so the test holds under cultures that use a decimal comma.
            string sep = new CultureInfo(CultureInfo.CurrentCulture.Name).TextInfo.ListSeparator;
            string[] lines = new[] { header.Replace(",", sep) }
                .Concat(rows.Select(r => string.Concat(r.Select(v => (v.HasValue ? v.Value.ToString() : "") + sep))))
                .ToArray();
            // The caller owns the temporary file and deletes it after its asserts.
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Internal so FileManagementTests can reuse it. It fills all sixteen slots before the call
        /// because LoadCalCsv takes them by ref.
        /// </summary>
        internal static bool Load(string path, out List<double>[] magx, out List<double>[] magy, out List<double>[] magz, out double[] accx, out double[] accy, out double[] accz)
        {
            magx = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            magy = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            magz = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            accx = new double[16];
            accy = new double[16];
            accz = new double[16];
            return CsvLoaders.LoadCalCsv(path, ref magx, ref magy, ref magz, ref accx, ref accy, ref accz);
        }

        [Fact]
        public void LoadReadsMagFromEveryRowAndOffsetsFromTheFirst()
        {
            string path = WriteCsv(
                "MAGX_0,MAGY_0,MAGZ_0,ACCOFFSETX_0,ACCOFFSETY_0,ACCOFFSETZ_0," +
                "MAGX_2,MAGY_2,MAGZ_2,ACCOFFSETX_2,ACCOFFSETY_2,ACCOFFSETZ_2,",
                new double?[] { 1.5, 2.5, 3.5, 0.25, -0.5, 0.75, 10, 20, 30, 0.125, null, -1 },
                new double?[] { 4, 5, null, 0, 0, 0, 11, 21, 31, 9, 9, 9 },
                new double?[] { 7, 8, 9, 0, 0, 0, 12, 22, 32, 0, 0, 0 });

            Assert.True(Load(path, out var magx, out var magy, out var magz, out var accx, out var accy, out var accz));

            // Slot 0 gets one sample per row: 1.5, 4 and 7.
            Assert.Equal(new[] { 1.5, 4, 7 }, magx[0]);
            Assert.Equal(new[] { 2.5, 5, 8 }, magy[0]);
            // The empty MAGZ_0 cell in the second row is expected to come back as 0, not to be
            // skipped.
            Assert.Equal(new[] { 3.5, 0, 9 }, magz[0]);
            Assert.Equal(new double[] { 10, 11, 12 }, magx[2]);
            Assert.Equal(new double[] { 30, 31, 32 }, magz[2]);
            // No header column names slot 1, so its list stays empty.
            Assert.Empty(magx[1]);
            Assert.Equal(new[] { 0.25, -0.5, 0.75 }, new[] { accx[0], accy[0], accz[0] });
            // The ACCOFFSETY_2 cell in the first row is empty and reads as 0. The 9s in the second
            // row are ignored because offsets come from the first row only.
            Assert.Equal(new[] { 0.125, 0, -1 }, new[] { accx[2], accy[2], accz[2] });
            File.Delete(path);
        }

        [Fact]
        public void LoadFailsOnAHeaderCellWithoutSensorNumber()
        {
            // "MAGY" has no "_n" sensor suffix, so the whole load returns false.
            string path = WriteCsv("MAGX_0,MAGY,MAGZ_0,ACCOFFSETX_0,ACCOFFSETY_0,ACCOFFSETZ_0,",
                new double?[] { 1, 2, 3, 0, 0, 0 });

            Assert.False(Load(path, out _, out _, out _, out _, out _, out _));
            File.Delete(path);
        }
    }
}

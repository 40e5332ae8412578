/*
 * Checks FileManagement around saving. Save must return false while either calibration is
 * unfinished. Building the table twice must still leave one table, which the CSV loader reads back
 * with the expected values.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WPFChart;
using Xunit;

namespace WPFChart.Tests
{
    public class FileManagementTests
    {
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void SaveRefusesWithoutShowingADialogUntilBothCalibrationsSucceed(bool magDone, bool accDone)
        {
            // "localhost" is only needed to construct the collection that the procedures depend
            // on.
            SdkDataCollection sdk = new SdkDataCollection("localhost");
            MagCalProcedure mag = new MagCalProcedure(sdk) { Succesful = magDone };
            AccCalProcedure acc = new AccCalProcedure(sdk) { Succesful = accDone };

            // Past the gate Save would open a dialog, which can't open here: returning false
            // shows it stopped before.
            Assert.False(new FileManagement(mag, acc, sdk).Save());
        }

        [Fact]
        public void ASecondBuildWritesOneTableThatTheLoaderReadsBack()
        {
            SdkDataCollection sdk = new SdkDataCollection("localhost");
            // Slot 2 is the only IMU, so it is the only slot expected to have columns.
            sdk.Sensors = Enumerable.Range(0, 16).Select(i => i == 2 ? SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU : SdkDataCollection.SensorTypes.NO_SENSOR).ToList();
            MagCalProcedure mag = new MagCalProcedure(sdk);
            mag.MagXDataFinal[2] = new List<double> { 1.5, 2 };
            mag.MagYDataFinal[2] = new List<double> { 3, 4 };
            // Z has one sample against X's two, to show how a shorter list is written.
            mag.MagZDataFinal[2] = new List<double> { 5 };
            AccCalProcedure acc = new AccCalProcedure(sdk);
            acc.AccXOffset[2] = 0.25f;
            FileManagement fileManager = new FileManagement(mag, acc, sdk);

            // Save builds the table again each time the user saves.
            fileManager.BuildCsv();
            // If the second build appended to the first table, the loader would see four X samples
            // instead of two.
            fileManager.BuildCsv();
            string path = Path.GetTempFileName();
            // The built table sits in the private field mCsv, which is reached by reflection.
            File.WriteAllText(path, typeof(FileManagement).GetField("mCsv", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fileManager).ToString());

            Assert.True(CsvLoadersTests.Load(path, out var magx, out _, out var magz, out var accx, out _, out _));
            Assert.Equal(new[] { 1.5, 2 }, magx[2]);
            // The missing Z sample is expected as 0, padded to the length of the X list.
            Assert.Equal(new double[] { 5, 0 }, magz[2]);
            // 0.25f is exactly representable, so it compares equal as a double.
            Assert.Equal(0.25, accx[2]);
            File.Delete(path);
        }
    }
}

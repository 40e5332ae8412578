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
            SdkDataCollection sdk = new SdkDataCollection("localhost");
            MagCalProcedure mag = new MagCalProcedure(sdk) { Succesful = magDone };
            AccCalProcedure acc = new AccCalProcedure(sdk) { Succesful = accDone };

            // Past the gate Save would open a dialog, which can't open here: returning false
            // shows it stopped before.
            Assert.False(new FileManagement(mag, acc, sdk).Save());
        }
    }
}

/*
 * Checks that SessionStatus counts the calibrations marked COMPLETE, from 0 to 2. SessionComplete
 * is true only when both are COMPLETE. PENDING and INCOMPLETE count the same as not done.
 */
using WPFChart;
using Xunit;

namespace WPFChart.Tests
{
    public class SessionTests
    {
        [Fact]
        public void StatusCountsCompletedCalibrationsAndCompleteNeedsBoth()
        {
            Session session = new Session();
            // A new session has neither calibration complete.
            Assert.Equal(0, session.SessionStatus());
            Assert.False(session.SessionComplete());

            session.MagCalibration = Session.Status.COMPLETE;
            session.AccCalibration = Session.Status.PENDING;
            Assert.Equal(1, session.SessionStatus());
            Assert.False(session.SessionComplete());

            session.MagCalibration = Session.Status.INCOMPLETE;
            session.AccCalibration = Session.Status.COMPLETE;
            Assert.Equal(1, session.SessionStatus());
            Assert.False(session.SessionComplete());

            session.MagCalibration = Session.Status.COMPLETE;
            Assert.Equal(2, session.SessionStatus());
            Assert.True(session.SessionComplete());
        }
    }
}

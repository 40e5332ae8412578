/*
 * Tracks the completion state of accelerometer and magnetometer calibration. SessionStatus counts
 * completed calibrations, giving 2 for both, 1 for either and 0 for none, with PENDING counting as
 * not complete; SessionCount is fixed at 2.
 */
using System.Collections.Generic;

namespace WPFChart
{
    public class Session 
    {
        public enum Status { INCOMPLETE, COMPLETE, PENDING };
        public Status AccCalibration;
        public Status MagCalibration;
        private List<Status> mActivityStatuses;

        public bool SessionComplete()
        {
           return this.AccCalibration == Status.COMPLETE && this.MagCalibration == Status.COMPLETE;
        }

        public int SessionStatus()
        {
            if (AccCalibration==Status.COMPLETE && MagCalibration==Status.COMPLETE)
            {
                return 2;
            }

            if (AccCalibration==Status.COMPLETE || MagCalibration==Status.COMPLETE)
            {
                return 1;
            }

            return 0;
        }

        public int SessionCount()
        {
            return 2;
        }
    }
}

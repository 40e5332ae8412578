/*
 * Runs an accelerometer calibration over an SdkDataCollection. It connects, checks for Trigno IMU
 * sensors, asks the user to confirm, records for DataComms.CalibrationSeconds while driving a
 * progress bar, then stops and turns each IMU's recorded X, Y and Z acceleration into an offset.
 * Every window change goes through the window's Dispatcher, so RunCalibration can run on a worker
 * thread. Offsets land in the three public arrays, indexed by sensor position. Succesful is set
 * only at the end of a full run; a failed connect, no IMU sensors or a No answer leave it
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Windows;

using MessageBox = System.Windows.Forms.MessageBox;
using System.Diagnostics;
using System.Threading;
using System.Linq;
namespace WPFChart
{
    public class AccCalProcedure
    {
        /// <summary>
        /// One slot per position in DataCollection.Sensors. CalculateOffsets writes only the slots
        /// that hold an IMU; the other slots keep their previous value, which starts at 0.
        /// </summary>
        public float[] AccXOffset = new float[16];
        public float[] AccYOffset = new float[16];
        public float[] AccZOffset = new float[16];
        public SdkDataCollection DataCollection;
        public bool Succesful;


        public AccCalProcedure(SdkDataCollection s)
        {
            DataCollection = s;
        }


        public void RunCalibration(WPFChart3D.Window1 window)
        {
            window.Dispatcher.Invoke((Action)(() =>
            {
                window.statBar.Visibility = Visibility.Hidden;
            }));
            // After a failed Connect the sensor list can't be trusted; go back as on a No.
            if (DataCollection.Connect() == SdkDataCollection.ConnectionStatus.DISCONNECTED)
            {
                window.Dispatcher.Invoke((Action)(() =>
                {
                    window.AccCollection.BeginStoryboard(window.AccCollectionStoryBoardBack);
                    window.AccCollection.BeginStoryboard(window.canvasOn3DStoryboard);
                }));
                return;
            }

            // IF THERE ARE NO SENSORS PRESENT
            if (DataCollection.Sensors.Count(x => x == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU) == 0)
            {
                // Connect succeeded at this point, so the connection is closed before the window
                // is.
                MessageBox.Show("No Sensors currently paired, please pair sensors and try again.");
                DataCollection.Disconnect();
                window.Dispatcher.Invoke((Action)(() =>
                {
                    window.Close();
                }));
                return;
            }

            // MESSAGE
            StringBuilder sb = new StringBuilder("The following sensors will be calibrated: \n");
            // Sensors are shown 1-based, so index 0 is listed as Sensor 1, while the offsets use
            // the 0-based i.
            for (int i = 0; i < DataCollection.Sensors.Count; i++)
                if (DataCollection.Sensors[i] == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU)
                    sb.AppendLine("Sensor " + (i + 1));
            sb.AppendLine();
            sb.AppendLine("Please place sensors on a flat surface, then press Yes to continue");

            // DETECT IF USER DOES NOT WANT TO CALIBRATE
            if (DialogResult.No == MessageBox.Show(sb.ToString(), "Confirm Sensor List", MessageBoxButtons.YesNo))
            {
                DataCollection.Disconnect();
                window.Dispatcher.Invoke((Action)(() =>
                {
                    window.AccCollection.BeginStoryboard(window.AccCollectionStoryBoardBack);
                    window.AccCollection.BeginStoryboard(window.canvasOn3DStoryboard);
                }));
                return;
            }

            // HOLD WHILE COMMAND CONFIRMS ITS THERE
            window.Dispatcher.Invoke((Action)(() =>
            {
                window.StatusBarText.Text = "Loading...";
                window.statBar.Visibility = Visibility.Visible;
            }));

            // Start comes before the stopwatch begins, so the timed window covers recording that
            // is already running.
            DataCollection.Start();

            window.Dispatcher.Invoke((Action)(() =>
            {
                window.StatusBarText.Text = "Running...";
                window.ProgressBarMain.Visibility = Visibility.Visible;
            }));



            Stopwatch Time = new Stopwatch();
            Time.Start();

            // Polls every 500 ms. At 5000 ms elapsed with 20 calibration seconds, the bar shows
            // (5/20)*100 = 25. The loop ends at the first check past the limit, so the last value
            // shown is below 100.
            while (Time.ElapsedMilliseconds < DataComms.CalibrationSeconds * 1000)
            {
                double progressValue = ((Time.ElapsedMilliseconds / 1000.0) / DataComms.CalibrationSeconds) * 100;
                window.Dispatcher.Invoke((Action)(() =>
                {
                    window.ProgressBarMain.Value = (int)progressValue;
                }));
                Thread.Sleep(500);
            }

            // Recording is stopped before the offsets are computed, so the sample lists no longer
            // grow while they are read.
            DataCollection.Stop();

            CalculateOffsets();

            DataCollection.Disconnect();


            window.Dispatcher.Invoke((Action)(() =>
            {
                window.statBar.Visibility = Visibility.Collapsed;
                window.AccCollection.BeginStoryboard(window.AccCollectionStoryBoard);
                // Set inside the dispatcher call, after the success storyboard has started.
                Succesful = true;
            }));
        }


        /// <summary>
        /// For each IMU slot, drops about 5% of the samples at each end and takes the midpoint of
        /// the remaining max and min as the offset. Example: 1000 samples give trimmed 100, start
        /// index 50 and 900 kept samples (indices 50 to 949); if these range from -0.02 to 0.98,
        /// the offset is 0.48. An empty list leaves the kept array empty, and Max then throws.
        /// </summary>
        private void CalculateOffsets()
        {
            for (int i = 0; i < DataCollection.Sensors.Count; i++)
                if (DataCollection.Sensors[i] == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU)
                {
                    List<float> tempX; List<float> tempY; List<float> tempZ;
                    // The lock covers only taking the list references; the arrays are built from
                    // them after the lock is released.
                    lock (DataCollection.ImAccDataSync)
                    {
                        tempX = DataCollection.ImuAccXData[i];
                        tempY = DataCollection.ImuAccYData[i];
                        tempZ = DataCollection.ImuAccZData[i];
                    }
                    int trimmedX = (int)(tempX.Count * 0.1f);
                    int trimmedY = (int)(tempY.Count * 0.1f);
                    int trimmedZ = (int)(tempZ.Count * 0.1f);

                    float[] keptX = new float[(int)(tempX.Count * 0.9f)];
                    float[] keptY = new float[(int)(tempY.Count * 0.9f)];
                    float[] keptZ = new float[(int)(tempZ.Count * 0.9f)];

                    Array.Copy(tempX.ToArray(), trimmedX / 2, keptX, 0, keptX.Length);
                    Array.Copy(tempY.ToArray(), trimmedY / 2, keptY, 0, keptY.Length);
                    Array.Copy(tempZ.ToArray(), trimmedZ / 2, keptZ, 0, keptZ.Length);

                    AccXOffset[i] = (keptX.Max() + keptX.Min()) / 2;
                    AccYOffset[i] = (keptY.Max() + keptY.Min()) / 2;
                    AccZOffset[i] = (keptZ.Max() + keptZ.Min()) / 2;
                }
        }

    }
}

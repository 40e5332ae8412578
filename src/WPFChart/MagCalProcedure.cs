/*
 * Runs magnetometer calibration one IMU slot at a time, updating the WPF window only through its
 * Dispatcher. RunCalibration connects through SdkDataCollection and gets confirmation in message
 * boxes. For each IMU slot it records for a fixed time, copies that slot's magnetometer samples
 * into the Final arrays, scores them with MagCalibration and shows the scores through
 * AnalyzeResults. It then blocks in WaitForInput until ContinueCollection or RedoCollection is
 * called, and Redo repeats the same slot. Succesful turns true once the accepted recordings match
 * the IMU count, and FileManagement later reads the Final arrays.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WPFChart3D;
using System.Windows.Media;
using System.Text;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using OrientationFilter;

namespace WPFChart
{
    public class MagCalProcedure
    {
        public SdkDataCollection DataCollection;
        public SdkDataCollection.ConnectionStatus Connection;

        /// <summary>
        /// Set true once the number of accepted recordings equals the IMU count, and set false on
        /// the Cancel and No paths; FileManagement.Save checks it before exporting.
        /// </summary>
        public bool Succesful;
        public int SensorNumber;

        public object PlotReset = new object();
        public object PlotStatus = new object();

        /// <summary>
        /// One list per slot, indexed like DataCollection.Sensors; each holds a copy taken at the
        /// end of that slot's recording and stays empty for slots never recorded.
        /// </summary>
        public List<double>[] MagXDataFinal;
        public List<double>[] MagYDataFinal;
        public List<double>[] MagZDataFinal;

        /// <summary>
        /// Both are written under the PlotReset and PlotStatus locks: mReset is set before each
        /// recording, and mOn is true from just after Start until the copies are taken.
        /// </summary>
        public bool mReset;
        public bool mOn;

        /// <summary>
        /// Resume releases WaitForInput; Redo, read after the wait returns, decides whether the
        /// same slot is recorded again.
        /// </summary>
        public bool Redo;
        public bool Resume;

        public MagCalProcedure(SdkDataCollection s)
        {
            DataCollection = s;
            MagXDataFinal = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            MagYDataFinal = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            MagZDataFinal = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
        }

        /// <summary>
        /// It sleeps, shows blocking message boxes and polls in WaitForInput, touching the window
        /// only through its Dispatcher, so it is written to run on a thread other than the
        /// window's.
        /// </summary>
        public void RunCalibration(Window1 window)
        {
            Connection = DataCollection.Connect();
            // Connect fills Sensors with 16 entries when it succeeds; when it fails the view goes
            // back as on a cancel.
            if (Connection == SdkDataCollection.ConnectionStatus.DISCONNECTED)
            {
                window.Dispatcher.Invoke(new MethodInvoker(() => { window.MagCollection.BeginStoryboard(window.MagCollectionStoryboardBack); window.MagCollection.BeginStoryboard(window.canvasOn3DStoryboard); }));
                return;
            }
            // With no IMU in any slot, the run disconnects and closes the window instead of
            // playing the back storyboards.
            if (DataCollection.Sensors.Count(x => x == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU) == 0 )
            {
                MessageBox.Show("No Sensors currently paired, please pair sensors and try again.");
                DataCollection.Disconnect();
                window.Dispatcher.Invoke(new MethodInvoker(() => { window.Close(); }));
                return;
            }
            StringBuilder sb = new StringBuilder("The following sensors will be calibrated: \n");
            for (int i = 0; i < DataCollection.Sensors.Count; i++)
            {
                if (DataCollection.Sensors[i] == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU)
                {
                    // Slot indexes are shown one-based, so slot 0 is listed as Sensor 1.
                    sb.AppendLine("Sensor " + (i + 1));
                }
            }
            sb.AppendLine();
            sb.AppendLine("Press OK to confirm");

            // Cancel leaves before any recording: it disconnects, plays the back storyboards and
            // sets Succesful to false.
            if (DialogResult.Cancel == MessageBox.Show(sb.ToString(), "Confirm Sensor List", MessageBoxButtons.OKCancel))
            {              
                DataCollection.Disconnect();
                window.Dispatcher.Invoke(new MethodInvoker(() => { window.MagCollection.BeginStoryboard(window.MagCollectionStoryboardBack); window.MagCollection.BeginStoryboard(window.canvasOn3DStoryboard); }));
                Succesful = false;
                return;
            }

            // imuCount is the target for calibratedSensors; with IMUs in slots 2, 5 and 9, three
            // accepted recordings are needed.
            int imuCount = DataCollection.Sensors.Count(t => t == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU);
            int calibratedSensors = 0;
            for (int j = 0; j < DataCollection.Sensors.Count; j++)
            {
                if (DataCollection.Sensors[j] == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU)
                {
                    SensorNumber = j;
                    // Answering No ends the whole run the same way as Cancel, while copies already
                    // taken for earlier slots stay in the Final arrays.
                    if (DialogResult.No == MessageBox.Show("Calibrate Sensor " + (j+1) + " ? ", "Continue", MessageBoxButtons.YesNo))
                    {
                        DataCollection.Disconnect();
                        window.Dispatcher.Invoke(new MethodInvoker(() => { window.MagCollection.BeginStoryboard(window.MagCollectionStoryboardBack); window.MagCollection.BeginStoryboard(window.canvasOn3DStoryboard); }));
                        Succesful = false;
                        return;
                    }

                
                    lock (PlotReset) { mReset = true; }
                    window.Dispatcher.Invoke(new MethodInvoker(() => { window.StatusBarText.Text = "Loading..."; window.statBar.Visibility = System.Windows.Visibility.Visible; }));
                    // Start replaces the SdkDataCollection sample lists, so only samples from this
                    // recording reach the copies below.
                    DataCollection.Start();
                    window.Dispatcher.Invoke(new MethodInvoker(() => { window.StatusBarText.Text = "Running..."; window.ProgressBarMain.Visibility = System.Windows.Visibility.Visible; }));
                    Thread.Sleep(500);
                    lock (PlotStatus) { mOn = true; }
                    window.Dispatcher.Invoke(new MethodInvoker(() => { window.lblErrorPercent.Text = "START!!!"; }));

                    Stopwatch timeWatch = new Stopwatch();
                    timeWatch.Start();
                    // Recording lasts CalibrationSeconds (20 s); progress updates once per second,
                    // e.g. 7000 ms gives 35 %.
                    while (timeWatch.ElapsedMilliseconds < DataComms.CalibrationSeconds * 1000)
                    {
                        double progressValue = ((timeWatch.ElapsedMilliseconds / 1000.0) / DataComms.CalibrationSeconds) * 100;
                        window.Dispatcher.Invoke(new MethodInvoker(() => { window.ProgressBarMain.Value = (int)progressValue; }));
                        Thread.Sleep(1000);
                    }
                    // The loop's last update comes up to a second before the end, so the bar is
                    // set to 100 here.
                    window.Dispatcher.Invoke(new MethodInvoker(() => { window.ProgressBarMain.Value = 100; }));
                    // Stop comes first so the IMU reader leaves its loop. The copies are then
                    // taken under ImMagDataSync, so none is made while the reader is partway
                    // through adding an X, Y, Z triple.
                    DataCollection.Stop();
                    lock (DataCollection.ImMagDataSync)
                    {
                        MagXDataFinal[SensorNumber] = new List<double>(DataCollection.MagXData[SensorNumber]);
                        MagYDataFinal[SensorNumber] = new List<double>(DataCollection.MagYData[SensorNumber]);
                        MagZDataFinal[SensorNumber] = new List<double>(DataCollection.MagZData[SensorNumber]);
                    }
                    lock (PlotStatus) { mOn = false; }

                    // The three scores from MagCalibration go to AnalyzeResults, which colours
                    // them and explains them on the window.
                    MagCalibration calibration = new MagCalibration(MagXDataFinal[SensorNumber].ToArray(), MagYDataFinal[SensorNumber].ToArray(), MagZDataFinal[SensorNumber].ToArray());
                    double goodness = calibration.GetFitGoodness();
                    double std = calibration.GetDataSpread();
                    double outliers = calibration.SpikeDetector();
                    calibration.DetectOutliers();
                    AnalyzeResults(goodness, outliers, std, window);
                    calibratedSensors++;
                    // Worked case with two IMUs: after the second slot the count is 2 and
                    // Succesful turns true; a Redo there takes the count back to 1 while Succesful
                    // stays true.
                    if (calibratedSensors == imuCount) { Succesful = true; }
                    WaitForInput();

                    // Redo undoes the count and steps j back, so the loop's j++ lands on the same
                    // slot; a redo at slot 4 sets j to 3, and the next pass records slot 4 again.
                    if (Redo) { calibratedSensors--; j--; }
                }
            }
            // Reached after the last IMU slot is accepted; each earlier exit disconnects on its
            // own.
            DataCollection.Disconnect();
        }

        /// <summary>
        /// All UI work runs in one Dispatcher.Invoke; the three flags are locals captured by the
        /// delegate and decide which message groups are made visible.
        /// </summary>
        public void AnalyzeResults(double fitGoodness, double outliers, double spread, Window1 window)
        {
            bool scoreOutliers = false;
            bool scoreSpread = false;
            bool scoreInterference = false;

            window.Dispatcher.Invoke(new MethodInvoker(() =>
            {
                // For example, 92.34 shows as " = 92.3 % " and 7.5 as " = 07.5 % ".
                window.CalibrationAccuracyMsgTextBlock.Text = " = " + string.Format("{0:00.0}", fitGoodness) + " % ";
                // Outliers above 0.01 first set a warning text, which the red branch below may
                // overwrite with an error text.
                if (outliers > 0.01)
                {
                    window.OutlierMsgTextBlock.Text = "Warning: outliers detected, possible RF Interference.";
                    scoreOutliers = true;
                }
                if (spread < 0.01) { window.SpreadMsgTextBlock.Text = "Warning: low data variability. To improve results, please redo calibration, trying to fully cover sphere."; scoreSpread = true; }

                // Green above 85, orange strictly between 78 and 85, red otherwise; exactly 85,
                // exactly 78 and NaN all fail both tests and take the red branch.
                if (fitGoodness > 85d) { window.CalibrationAccuracyMsgTextBlock.Foreground = System.Windows.Media.Brushes.Green; }
                else if (fitGoodness > 78d && fitGoodness < 85d) { window.CalibrationAccuracyMsgTextBlock.Foreground = System.Windows.Media.Brushes.Orange; }
                else
                {
                    // A NaN score replaces the formatted percentage with 0 % and an instability
                    // note.
                    if (double.IsNaN(fitGoodness)) { window.CalibrationAccuracyMsgTextBlock.Text = " = 0 %. Unstable Data"; }
                    window.CalibrationAccuracyMsgTextBlock.Foreground = System.Windows.Media.Brushes.Red;
                    if (outliers > 0.01)
                    {
                        scoreOutliers = true;
                        window.OutlierMsgTextBlock.Text = "Error: outliers detected, possible RF Interference.";
                    }
                    else
                    {
                        // In the red branch, a low score without outliers is reported as magnetic
                        // interference.
                        scoreInterference = true;
                        window.InterferenceMsgTextBlock.Text = "Error: Possible Magnetic Interference. Redo calibration, trying to fully cover sphere. If problem persists, move to an environment free from magnetic disturbances.";
                    }


                }

                // Groups are only made visible here and never hidden, so a group shown for an
                // earlier slot stays shown.
                if (scoreInterference)
                {
                    window.InterferenceImage.Visibility = System.Windows.Visibility.Visible;
                    window.InterferenceMsgTextBlock.Visibility = System.Windows.Visibility.Visible;
                    window.InterferenceTextBlock.Visibility = System.Windows.Visibility.Visible;
                }

                if (scoreOutliers)
                {
                    window.OutlierImage.Visibility = System.Windows.Visibility.Visible;
                    window.OutlierMsgTextBlock.Visibility = System.Windows.Visibility.Visible;
                    window.OutlierTextBlock.Visibility = System.Windows.Visibility.Visible;
                }

                if (scoreSpread)
                {
                    window.SpreadImage.Visibility = System.Windows.Visibility.Visible;
                    window.SpreadMsgTextBlock.Visibility = System.Windows.Visibility.Visible;
                    window.SpreadTextBlock.Visibility = System.Windows.Visibility.Visible;
                }
                window.statBar.Visibility = System.Windows.Visibility.Collapsed;
                // After these storyboards start, RunCalibration blocks in WaitForInput until
                // ContinueCollection or RedoCollection is called.
                window.MagCollection.BeginStoryboard(window.MagCollectionStoryboard);
                window.MagCollection.BeginStoryboard(window.canvasOn3DStoryboard);
            }));
        }

        public void ContinueCollection()
        {
            // Releases WaitForInput with Redo false, so RunCalibration moves on to the next IMU
            // slot.
            Resume = true;
            Redo = false;
        }

        public void RedoCollection()
        {
            // Releases WaitForInput with Redo true, so RunCalibration records the current slot
            // again.
            Resume = true;
            Redo = true;
        }

        public void WaitForInput()
        {
            // Polls every 100 ms. Clearing Resume afterwards means each call to ContinueCollection
            // or RedoCollection releases one wait, and a call made before a wait begins is taken
            // by that next wait.
            while (!Resume)
            {
                Thread.Sleep(100);
            }
            Resume = false;
        }


    }


}

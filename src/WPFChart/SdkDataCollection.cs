/*
 * Talks to a server over one text command channel and four binary data sockets. Connect opens the
 * command socket, reads the greeting and asks the type of each of 16 slots, mapping every reply
 * through a lookup table into Sensors. Start allocates 16-slot sample lists, opens the data
 * sockets, starts one background reader per socket and then sends START. Stop clears mRunning so
 * the readers leave their loops, and sends STOP. Only ImuAuxWorker keeps samples, appending them
 * under three lock objects that readers such as MagCalProcedure take when copying. The expected
 * order is Connect, then Start and Stop pairs, then Disconnect.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Linq;

namespace WPFChart
{
    public class SdkDataCollection
    {
        // Define the Sensor types we can collect
        public enum SensorTypes { SENSOR_TRIGNO_IMU, STANDARD_TRIGNO, OTHER_TRIGNO, NO_SENSOR };

        /// <summary>
        /// Of these values, Connect returns only DISCONNECTED or CONNECTED.
        /// </summary>
        public enum ConnectionStatus { DISCONNECTED, CONNECTED, RUNNING, CONNECTED_AND_WAITING }

        // Use fields to access the sensor list and data
        public List<SensorTypes> Sensors;

        // Build a private converter dictionary for use in code
        private readonly Dictionary<string, SensorTypes> mSensorList = new Dictionary<string, SensorTypes>();

        // The socket connections we need to make
        private TcpClient mCommandSocket;
        /// <summary>
        /// The data sockets are opened by Start and each is read by its own worker thread.
        /// </summary>
        private TcpClient mEmgSocket;
        private TcpClient mAccSocket;

        private TcpClient mImuEmgSocket;
        private TcpClient mImuAuxSocket;


        // The streams and reader/writer for the sockets
        private NetworkStream mCommandStream;
        private NetworkStream mEmgStream;
        private NetworkStream mAccStream;

        private NetworkStream mImuEmgStream;
        private NetworkStream mImuAuxStream;



        /// <summary>
        /// Reader and writer share the command stream; DataComms.SendCommand receives both with
        /// each command.
        /// </summary>
        private StreamReader mCommandReader;
        private StreamWriter mCommandWriter;

        // Thread containers
        private Thread mEmgThread;
        private Thread mAccThread;

        private Thread mImuEmgThread;
        private Thread mImuAuxThread;


        /// <summary>
        /// Sixteen lists per axis, one per slot, recreated by each Start and filled only by
        /// ImuAuxWorker.
        /// </summary>
        public List<float>[] ImuAccXData;
        public List<float>[] ImuAccYData;
        public List<float>[] ImuAccZData;

        public List<float>[] GyroXData;
        public List<float>[] GyroYData;
        public List<float>[] GyroZData;

        public List<double>[] MagXData;
        public List<double>[] MagYData;
        public List<double>[] MagZData;




        /// <summary>
        /// ImuAuxWorker holds each lock while it appends one triple, and MagCalProcedure takes
        /// ImMagDataSync when copying.
        /// </summary>
        public object ImAccDataSync = new object();
        public object ImGyroDataSync = new object();
        public object ImMagDataSync = new object();




        /// <summary>
        /// mRunning is the stop signal checked by every worker loop; Disconnect refuses to run
        /// while it is set.
        /// </summary>
        private bool mConnected;
        private bool mRunning;
        // Address of the TCU server
        private readonly string mServerUrl;

        // Class constructor
        public SdkDataCollection(string serverUrl)
        {
            // Build up the sensor lookup table
            mSensorList.Add("AF", SensorTypes.NO_SENSOR);
            mSensorList.Add("A", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("B", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("C", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("D", SensorTypes.STANDARD_TRIGNO);
            mSensorList.Add("E", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("F", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("G", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("H", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("I", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("J", SensorTypes.OTHER_TRIGNO);
            mSensorList.Add("K", SensorTypes.OTHER_TRIGNO);
            // Only replies mapped to SENSOR_TRIGNO_IMU are calibrated by MagCalProcedure and
            // exported by FileManagement.
            mSensorList.Add("L", SensorTypes.SENSOR_TRIGNO_IMU);
            mServerUrl = serverUrl;
        }

        public ConnectionStatus Connect()
        {
            try
            {
                // Build the connections, open readers/writers
                mCommandSocket = new TcpClient(mServerUrl, DataComms.CommandPort);
                // Any failure while opening the socket or reading the greeting ends here with a
                // message box and DISCONNECTED, and Sensors is left as it was.
                mCommandStream = mCommandSocket.GetStream();
                mCommandReader = new StreamReader(mCommandStream, System.Text.Encoding.ASCII);
                mCommandWriter = new StreamWriter(mCommandStream, System.Text.Encoding.ASCII);
                // Welcome message is always sent to arriving clients by TCU server program
                Trace.WriteLine(mCommandReader.ReadLine());
                // Both greeting lines are consumed here, because the command replies are read line
                // by line.
                mCommandReader.ReadLine();

                mConnected = true;
                // A fresh list on each Connect, filled in slot order, so index 0 is slot 1.
                Sensors = new List<SensorTypes>();
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not connect.\n" + e.Message);
                return ConnectionStatus.DISCONNECTED;
            }

            try
            {
                // Request sensor information
                for (int i = 1; i <=16; i++)
                {
                    // Slots are numbered 1 to 16 in the commands.
                    string command = "SENSOR " + i + " TYPE?";
                    string response = DataComms.SendCommand(mConnected, command, mCommandWriter, mCommandReader);
                    // A reply containing INVALID counts as an empty slot; any other reply must
                    // match a lookup key exactly, or the KeyNotFoundException is caught below.
                    Sensors.Add(response.Contains("INVALID") ? SensorTypes.NO_SENSOR : mSensorList[response]);
                }
            }
            catch (Exception)
            {
                // A failed query disconnects and reports DISCONNECTED; Sensors keeps the entries
                // added so far.
                Disconnect();
                return ConnectionStatus.DISCONNECTED;
            }
            return ConnectionStatus.CONNECTED;
        }

        public void Disconnect()
        {
            // While acquiring, nothing is closed, and the caller gets no signal beyond the message
            // box.
            if (mRunning)
            {
                MessageBox.Show("Can't quit while acquiring data!");
                return;
            }
            // QUIT is sent before mConnected is cleared, because SendCommand receives the flag
            // with each call.
            DataComms.SendCommand(mConnected, "QUIT", mCommandWriter, mCommandReader);
            mConnected = false;
            mCommandReader.Close();
            mCommandWriter.Close();
            mCommandStream.Close();
            mCommandSocket.Close();
            // Each worker also closes its own data stream through BinaryReader.Close when its loop
            // ends.
            if (mImuAuxStream != null) { mImuAuxStream.Close(); }
            if (mImuAuxSocket != null) { mImuAuxSocket.Close(); }


        }

        public void Start()
        {
            // Start needs a completed Connect; otherwise it returns with nothing allocated or
            // opened.
            if (!mConnected)
            {
                MessageBox.Show("Not connected.");
                return;
            }

            // Every Start makes new lists and drops the last run's samples, so callers copy what
            // they need between Stop and the next Start.
            ImuAccXData = Enumerable.Range(0, 16).Select(i => new List<float>()).ToArray();
            ImuAccYData = Enumerable.Range(0, 16).Select(i => new List<float>()).ToArray();
            ImuAccZData = Enumerable.Range(0, 16).Select(i => new List<float>()).ToArray();

            GyroXData = Enumerable.Range(0, 16).Select(i => new List<float>()).ToArray();
            GyroYData = Enumerable.Range(0, 16).Select(i => new List<float>()).ToArray();
            GyroZData = Enumerable.Range(0, 16).Select(i => new List<float>()).ToArray();

            MagXData = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            MagYData = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();
            MagZData = Enumerable.Range(0, 16).Select(i => new List<double>()).ToArray();

            // Establish data connections
            // If we can connect, launch a new thread/worker function depending on sensor type
            mEmgSocket = new TcpClient(mServerUrl, DataComms.EmgPort);
            mAccSocket = new TcpClient(mServerUrl, DataComms.AccPort);

            // A refused connection throws out of Start, since this method has no catch.
            mImuEmgSocket = new TcpClient(mServerUrl, DataComms.ImuEmgDataPort); 
            mImuAuxSocket = new TcpClient(mServerUrl, DataComms.ImuAuxDataPort);

            // Open streams for reading EMG and ACC data
            mEmgStream = mEmgSocket.GetStream();
            mAccStream = mAccSocket.GetStream();
            mImuEmgStream = mImuEmgSocket.GetStream();
            mImuAuxStream = mImuAuxSocket.GetStream();

            // Build threaded data transfer objects
            mEmgThread = new Thread(EmgWorker);
            // Background threads do not keep the process alive if the application exits while they
            // block on a read.
            mEmgThread.IsBackground = true;
            mAccThread = new Thread(AccWorker);
            mAccThread.IsBackground = true;

            mImuEmgThread = new Thread(ImuEmgWorker);
            mImuEmgThread.IsBackground = true;
            mImuAuxThread = new Thread(ImuAuxWorker);
            mImuAuxThread.IsBackground = true;

            // mRunning is set before the threads start, so their loops do not exit at once.
            mRunning = true;
            mEmgThread.Start();
            mAccThread.Start();

            mImuEmgThread.Start();
            mImuAuxThread.Start();

            DataComms.SendCommand(mConnected, "RATE?", mCommandWriter, mCommandReader);
            // If the start command didn't flow back with OK, there is a problem
            if (!DataComms.SendCommand(mConnected, "START", mCommandWriter, mCommandReader).StartsWith("OK"))
            {
                // A reply to START that does not begin with OK clears mRunning, so each worker
                // leaves at its next loop check.
                mRunning = false;
            }
        }

        public void Stop()
        {
            // Stop data collection and issue a stop command to the server
            mRunning = false;
            // mRunning is cleared before STOP is sent; a worker blocked in a read leaves within
            // its 1 s timeout and closes its stream.
            if (!DataComms.SendCommand(mConnected, "STOP", mCommandWriter, mCommandReader).StartsWith("OK"))
            {
                MessageBox.Show("Server failed to stop. Further actions may fail.");
            }

        }

        private void EmgWorker()
        {
            // The 1 s read timeout turns a silent socket into an IOException, which is swallowed
            // so the loop can check mRunning again.
            mEmgStream.ReadTimeout = 1000;
            BinaryReader br = new BinaryReader(mEmgStream);
            while (mRunning)
            {
                try
                {
                    for (int i = 0; i < 16; i++)
                    {
                        // Each frame is 16 four-byte little-endian floats, one per slot; the
                        // values are read and discarded.
                        br.ReadSingle();
                    }
 
                }
                catch (System.IO.IOException)
                {
                   
                }
            }
            br.Close();
        }

        private void AccWorker()
        {
            mAccStream.ReadTimeout = 1000;
            BinaryReader br = new BinaryReader(mAccStream);
            while (mRunning)
            {
                try
                {
                    // Three floats per slot, 48 per frame, all discarded.
                    for (int i = 0; i < 16; i++)
                    {
                        br.ReadSingle(); // acc x
                        br.ReadSingle(); // acc y
                        br.ReadSingle(); // acc z
                    }

                }
                catch (System.IO.IOException)
                {

                }
            }
            br.Close();
        }

        private void ImuEmgWorker()
        {
            mImuEmgStream.ReadTimeout = 1000;
            BinaryReader br = new BinaryReader(mImuEmgStream);
            while (mRunning)
            {
                try
                {
                    // Same frame shape as EmgWorker, 16 floats, discarded.
                    for (int i = 0; i < 16; i++)
                    {
                      br.ReadSingle();
                    }

                }
                catch (System.IO.IOException)
                {

                }
            }
            br.Close();
        }



        private void ImuAuxWorker()
        {
            mImuAuxStream.ReadTimeout = 1000;
            BinaryReader br = new BinaryReader(mImuAuxStream);
            while (mRunning)
            {
                try
                {
                    // Each frame carries nine floats per slot, in the order acc X Y Z, gyro X Y Z,
                    // mag X Y Z: 144 floats or 576 bytes in all. Slot i of the frame goes to index
                    // i of every list.
                    for (int i = 0; i < 16; i++)
                    {
                        lock (ImAccDataSync)
                        {
                            ImuAccXData[i].Add(br.ReadSingle());
                            ImuAccYData[i].Add(br.ReadSingle());
                            ImuAccZData[i].Add(br.ReadSingle());
                        }
                        lock (ImGyroDataSync)
                        {
                            GyroXData[i].Add(br.ReadSingle());
                            GyroYData[i].Add(br.ReadSingle());
                            GyroZData[i].Add(br.ReadSingle());
                        }
                        // Magnetometer floats are widened to double on their way into MagXData,
                        // MagYData and MagZData.
                        lock (ImMagDataSync)
                        { 
                            MagXData[i].Add(br.ReadSingle());
                            MagYData[i].Add(br.ReadSingle());
                            MagZData[i].Add(br.ReadSingle());
                        }

                    }

                }
                catch (System.IO.IOException)
                {
                    // Read timeouts land here as well, so this trace line also appears whenever
                    // the server sends nothing for a second.
                    Trace.WriteLine("Error in acc found");
                }
            }
            br.Close();
        }

    }
}

// Stand-in for the base station's acquisition server, which comes with the sensor hardware and
// can't be had here. It answers the command port as SdkDataCollection expects and streams made-up
// IMU frames, so that both calibrations run without the hardware.
// Usage: dotnet run --project stubs/AcquisitionServer -- [one type letter per slot, e.g. L L D]
// ('L' is the IMU; with no arguments slots 1 and 2 hold IMU sensors.)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace AcquisitionServer
{
    class Program
    {
        const int CommandPort = 50040;
        const int FirstDataPort = 50041;
        const int FramePort = 50044;
        const int SlotCount = 16;
        const int FrameRate = 150;
        const double SweepSeconds = 20;

        static readonly string[] mSlotTypes = new string[SlotCount];
        // The latest client of each data port, 50041 to 50044.
        static readonly TcpClient[] mDataClients = new TcpClient[FramePort - FirstDataPort + 1];
        static readonly object mDataSync = new object();
        static volatile bool mStreaming;

        static void Main(string[] args)
        {
            string[] types = args.Length > 0 ? args : new[] { "L", "L" };
            Array.Copy(types, mSlotTypes, Math.Min(types.Length, SlotCount));
            for (int port = FirstDataPort; port <= FramePort; port++)
            {
                int p = port;
                new Thread(() => AcceptDataClients(p)) { IsBackground = true }.Start();
            }
            new Thread(StreamFrames) { IsBackground = true }.Start();
            Console.WriteLine("Sensor slots: " + string.Join(" ", types) + ". Listening on 127.0.0.1:" + CommandPort + "-" + FramePort);
            ServeCommands();
        }

        // One command client at a time; the next is taken once it leaves.
        static void ServeCommands()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, CommandPort);
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
                {
                    Console.WriteLine("Client connected");
                    writer.Write("Acquisition server stand-in\r\nProtocol: commands end with an empty line\r\n");
                    writer.Flush();
                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string command = line.Trim();
                            if (command.Length == 0) continue;
                            Console.WriteLine("> " + command);
                            writer.Write(Answer(command) + "\r\n\r\n");
                            writer.Flush();
                            if (command == "QUIT") break;
                        }
                    }
                    catch (IOException)
                    {
                    }
                    mStreaming = false;
                    Console.WriteLine("Client left");
                }
            }
        }

        static string Answer(string command)
        {
            Match sensor = Regex.Match(command, @"^SENSOR (\d+) TYPE\?$");
            if (sensor.Success)
            {
                int slot = int.Parse(sensor.Groups[1].Value);
                bool filled = slot >= 1 && slot <= SlotCount && mSlotTypes[slot - 1] != null;
                return filled ? mSlotTypes[slot - 1] : "INVALID";
            }
            switch (command)
            {
                case "RATE?": return FrameRate.ToString();
                case "START": mStreaming = true; return "OK";
                case "STOP": mStreaming = false; return "OK";
                case "QUIT": return "BYE";
                default: return "INVALID COMMAND";
            }
        }

        // Each Start of the program opens new data connections; the newest replaces the last.
        static void AcceptDataClients(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                lock (mDataSync)
                {
                    if (mDataClients[port - FirstDataPort] != null) mDataClients[port - FirstDataPort].Close();
                    mDataClients[port - FirstDataPort] = client;
                }
            }
        }

        // Frames of 16 slots x 9 little-endian floats on port 50044 while started: accelerometer
        // x, y, z (g), gyroscope x, y, z, magnetometer x, y, z; empty slots send zeros.
        static void StreamFrames()
        {
            Random random = new Random();
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (long frame = 0; ; frame++)
            {
                long due = frame * 1000 / FrameRate;
                long wait = due - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
                if (!mStreaming) continue;

                MemoryStream bytes = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(bytes);
                double t = (double)frame / FrameRate;
                for (int slot = 0; slot < SlotCount; slot++)
                {
                    bool imu = mSlotTypes[slot] == "L";
                    foreach (double value in imu ? ImuSample(slot, t, random) : new double[9])
                    {
                        writer.Write((float)value);
                    }
                }
                TcpClient client;
                lock (mDataSync) { client = mDataClients[FramePort - FirstDataPort]; }
                try
                {
                    if (client != null) client.GetStream().Write(bytes.ToArray(), 0, (int)bytes.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // the program closed this connection; the next Start brings a new one
                }
            }
        }

        // A sensor lying flat: about 1 g on z with a small fixed bias, a still gyroscope, and a
        // field of fixed strength around a fixed offset whose direction sweeps the whole sphere
        // every SweepSeconds; each with a little noise.
        static double[] ImuSample(int slot, double t, Random random)
        {
            double u = (t + slot * 1.7) % SweepSeconds / SweepSeconds;
            double polar = Math.Acos(1 - 2 * u);
            double azimuth = 2 * Math.PI * 10 * u;
            const double field = 50;
            return new[]
            {
                0.01 * (slot + 1) + Noise(random, 0.005), -0.02 + Noise(random, 0.005), 1.015 + Noise(random, 0.005),
                Noise(random, 0.1), Noise(random, 0.1), Noise(random, 0.1),
                12 + field * Math.Sin(polar) * Math.Cos(azimuth) + Noise(random, 0.3),
                -8 + field * Math.Sin(polar) * Math.Sin(azimuth) + Noise(random, 0.3),
                20 + field * Math.Cos(polar) + Noise(random, 0.3)
            };
        }

        static double Noise(Random random, double size)
        {
            return size * (random.NextDouble() * 2 - 1);
        }
    }
}

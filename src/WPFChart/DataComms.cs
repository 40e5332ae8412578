/*
 * Holds the socket port numbers, the calibration length in seconds used by AccCalProcedure, and a
 * helper that sends one text command and returns its reply.
 */
using System.Net.Sockets;
using System.IO;
using System.Windows;


namespace WPFChart
{
    class DataComms
    {


        public const int CommandPort    = 50040;
        public const int EmgPort        = 50041;
        public const int AccPort        = 50042;
        public const int ImuEmgDataPort = 50043;
        public const int ImuAuxDataPort = 50044;
        public const double CalibrationSeconds = 20;



        public static string SendCommand(bool connected, string command, StreamWriter commandWriter, StreamReader commandReader)
        {
            string reply = "";
            if (connected)
            {
                // The command is followed by an empty line and flushed. The first reply line is
                // returned, and the next line is read and dropped. When not connected, it shows a
                // message and returns an empty string.
                commandWriter.WriteLine(command);
                commandWriter.WriteLine();
                commandWriter.Flush();
                reply = commandReader.ReadLine();
                commandReader.ReadLine();
            }
            else
            {
                MessageBox.Show("Not connected.");
            }
            return reply;
        }
    }
}

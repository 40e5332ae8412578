/*
 * Text of the START, STOP and QUIT commands and of the TYPE? and RATE? queries, kept as constants.
 */
namespace WPFChart
{
    public class SDK_CMDS
    {
        public const string COMMAND_QUIT = "QUIT";
        public const string COMMAND_START = "START";
        public const string COMMAND_STOP = "STOP";
        public const string COMMAND_SENSOR_TYPE = "TYPE?";
        public const string RATE = "RATE?";
    }
}

/*
 * Command name strings that a Command.name may carry. Because they are const, their values are
 * copied into each compiled use site. Matching a name against one of them is an exact,
 * case-sensitive string comparison.
 */
namespace CloudProxyService.HdtWebStructures
{
    public static class Commands
    {
        public const string SaveLastShot = "SaveLastShot";
        public const string SendAllDeviceInfo ="SendAllDeviceInfo";
        public const string RebootDevice = "RebootDevice";
        public const string SendTrackMode = "SendTrackMode";
        public const string SendLogFile = "SendLogFile";
        public const string SendErrorCodes = "SendErrorCodes";
        public const string SendPicture = "SendPicture";
        public const string SendEnvironmentInfo = "SendEnvironmentInfo";
        public const string SendLedCalData = "SendLedCalData";
        public const string SendDeviceDocket = "SendDeviceDocket";
        public const string TerminalExchange = "TerminalExchange";
    }
}

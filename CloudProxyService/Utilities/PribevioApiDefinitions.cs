/*
 * Constants for reaching the diagnostic service (base addresses, domain, polling endpoint) plus
 * the device type names it accepts. BuildPollingQuery and IsValidDeviceType both rely on
 * DeviceInfo.Name carrying one of those type names.
 */
using DeviceInterfaceLib.Structures;
using System.Web;

namespace CloudProxyService.Utilities
{
    public static class PribevioApiDefinitions
    {
        //API base URLs
        public const string ProductionApi = "https://api.vendor.example/api/diagnostic/";
        public const string StagingApi = "https://liveapi-staging.example/api/diagnostic/";
        public const string DevelopmentApi = "http://dev-server.example:1111/api/diagnostic/";

        //domain name used to communicate with PRIBEVIO
        public const string PribevioDomainName = "vendor.example";

        //API endpoints
        public const string PollingEndpoint = "PollForCommand";

        //Device Types
        public const string GCQuadDeviceTypePrimary = "GC-Quad";
        public const string GCHawkDeviceTypePrimary = "GCHawk";
        public const string GCQuadDeviceTypeSecondary = "GCQuad";
        public const string QuadMAXDeviceType = "QuadMAX";
        public const string PLMDeviceType = "GC3";
        public const string FalconDeviceType = "Falcon";
        /// <summary>
        /// URL-encodes both values; for example, serial "AB 12" and name "GC-Quad" give
        /// "?serialNum=AB+12&amp;deviceType=GC-Quad". The leading '?' means the result must go onto
        /// an address that has no query yet.
        /// </summary>
        public static string BuildPollingQuery(DeviceInfo dev)
        {
            string serial = HttpUtility.UrlEncode(dev.Serial);
            string type = HttpUtility.UrlEncode(dev.Name);
            return $"?serialNum={serial}&deviceType={type}";
        }

        /// <summary>
        /// An exact, case-sensitive match against six names, with two spellings accepted for the
        /// Quad; "gcquad" or null returns false.
        /// </summary>
        public static bool IsValidDeviceType(string devName)
        {
            return devName == GCQuadDeviceTypePrimary 
                || devName == GCQuadDeviceTypeSecondary 
                || devName == QuadMAXDeviceType 
                || devName == PLMDeviceType
                || devName == GCHawkDeviceTypePrimary
                || devName == FalconDeviceType;
        }
    }
}

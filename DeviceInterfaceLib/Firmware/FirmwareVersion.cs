using System;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Firmware
{
    public static class FirmwareVersion
    {
        // Newest firmware this library knows of
        public static readonly VersionData latestHawk = new VersionData(3, 0, 4, 8);
        public static readonly VersionData latestQuad = new VersionData(2, 2, 7, 22);

        /// <summary>
        /// Throws when the firmware is older than the first version that supports the feature.
        /// </summary>
        public static void AssertSupported(VersionData firmware, VersionData firstSupported, string message)
        {
            // Relies on VersionData.CompareTo, and a firmware equal to firstSupported passes.
            if (firmware.CompareTo(firstSupported) < 0)
            {
                throw new NotSupportedException(message);
            }
        }

        /// <summary>
        /// Throws when the firmware is not newer than the last version known not to support the feature.
        /// </summary>
        public static void AssertUnsupported(VersionData firmware, VersionData lastUnsupported, string message)
        {
            // A firmware equal to lastUnsupported throws; only one that compares greater passes.
            if (firmware.CompareTo(lastUnsupported) <= 0)
            {
                throw new NotSupportedException(message);
            }
        }
    }
}

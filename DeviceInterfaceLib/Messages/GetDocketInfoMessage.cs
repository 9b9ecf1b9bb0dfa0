/*
 * Builds the docket info request with an empty payload. During compatibility validation it demands
 * a minimum firmware version that depends on the device family.
 */
using DeviceInterfaceLib.Firmware;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetDocketInfoMessage : Message
    {
        public GetDocketInfoMessage()
                : this(null)
        {
            Initialize(563, 0);
        }

        public GetDocketInfoMessage(byte[] bytes)
            : base(bytes)
        { }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // Without device or firmware information no check runs at all.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);

                VersionData targetFW = new VersionData();
                if (dev.IsHawkDevice())
                {
                    targetFW = new VersionData()
                    {
                        TivaMajorNumber = 3,
                        TivaMinorNumber = 0,
                        TivaReleaseNumber = 2,
                        TivaBuildNumber = 6
                    };
                }
                else if (dev.IsQuadDevice())
                {
                    targetFW = new VersionData()
                    {
                        TivaMajorNumber = 2,
                        TivaMinorNumber = 2,
                        TivaReleaseNumber = 7,
                        TivaBuildNumber = 17
                    };
                }

                // The error text is built before the check, so it exists whether or not the
                // firmware passes. FirmwareVersion.AssertSupported receives the firmware, the
                // minimum and this text.
                string errorMsg = "GetDocketInfoMessage not supported in FW Version " + dev.Firmware.ToString() +
                    " - please upgrade to " + targetFW.ToString() + " or newer.";

                FirmwareVersion.AssertSupported(dev.Firmware, targetFW, errorMsg);
            }
        }



    }
}

/*
 * Requests tracker status and decodes the fixed 12-byte reply in its constructor. Compatibility:
 * Hawk firmware goes through AssertUnsupported against the latest Hawk version, and Quad firmware
 * must be at least a set minimum. Results always exists, but it is filled and marked IsValid only
 * when the header's payload size matches exactly.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    class GetTrackerStatusMessage : Message
    {
        public GetTrackerStatusMessage() : base(null)
        {
            Initialize((ushort)MessageType.GET_TRACKER_STATUS_REQ, 0);
        }

        public override void ValidateCompatibility(DeviceInfo dev) {
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            if (dev.IsHawkDevice()) {
                FirmwareVersion.AssertUnsupported(dev.Firmware, FirmwareVersion.latestHawk, "");
            }
            else if (dev.IsQuadDevice()) {
                VersionData min_fw = new VersionData()
                {
                    TivaMajorNumber = 2,
                    TivaMinorNumber = 2,
                    TivaReleaseNumber = 7,
                    TivaBuildNumber = 22
                };
                FirmwareVersion.AssertSupported(dev.Firmware, min_fw, "");
            }
        }
    }

    class GetTrackerStatusResponse : Message
    {
        const int BOOL_SIZES = 1;
        /// <summary>
        /// 1 + 1 + 4 + 4 + 1 + 1 = 12 bytes.
        /// </summary>
        const Int32 EXPECTED_SIZE = 1 + 
                                    1 + 
                                    sizeof(Int32) + 
                                    sizeof(Int32) + 
                                    BOOL_SIZES + BOOL_SIZES;
        public GetTrackerStatusResponse() : this(null) {
            Initialize((ushort)MessageType.GET_TRACKER_STATUS_RSP, EXPECTED_SIZE);
        }

        internal TrackerStatusData Results { get; } = new TrackerStatusData();

        public GetTrackerStatusResponse(byte[] bytes) : base(bytes) {
            // The default constructor arrives here with null, and Results is left empty.
            if (bytes == null) return;

            Int32 index = 6;
            
            try {
                // An exact match is required: a reply of 11 or 13 bytes is logged and nothing is
                // read.
                if (SizeFromHeader() != EXPECTED_SIZE)
                {
                    throw new NotSupportedException("The message body size doesn't match the expected size " + 
                        String.Format("({0} bytes)", EXPECTED_SIZE) + 
                        String.Format("for this response. Reported size was {0} bytes and ", SizeFromHeader()) + 
                        String.Format("data size was {0} bytes.", data_.Length - index));
                }

                // Layout from offset 6: TIVA state byte, DSP status byte, 4-byte DSP state at 8,
                // 4-byte error code at 12, then the alive flag at 16 and the started flag at 17.
                // Only the value 1 counts as true for the flags.
                Results.TIVA_tracker_state = (TrackerStateType)data_[index];
                index++;
                Results.DSP_status_result = (ResponseCode)data_[index];
                index++;
                Results.DSP_tracker_state = (eTrackSTATE)ToInt32(index, false);
                index += sizeof(Int32);
                Results.DSP_error_code = ToInt32(index, false);
                index += sizeof(Int32);
                Results.DSP_alive = data_[index] == 1;
                index++;
                Results.tracker_started = data_[index] == 1;
                index++;

                Results.IsValid = true;

            }
            catch (Exception ex) {
                // index, printed in hex, shows how far parsing got before the failure. Fields read
                // so far stay set, but IsValid is not set.
                Logger.LogAndPrintLine(String.Format("Exception parsing a {0} at offset {1:X}: {2}",
                    "GetTrackerStatusResponse", index, ex.Message));
            }
        }
    }
}

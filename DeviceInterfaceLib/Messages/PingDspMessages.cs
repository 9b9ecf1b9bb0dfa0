/*
 * Defines a DSP ping request with a one-byte destination and a reply that carries a response code.
 * The request checks device firmware against a per-family minimum version before use.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    class PingDspMessage : Message
    {
        /// <summary>
        /// Frame of 7 bytes; the destination byte goes at offset 6.
        /// </summary>
        public PingDspMessage(byte destination) : this(null)
        {
            Initialize((ushort)MessageType.PING_DSP_REQ,
                       1);
            data_[6] = destination;
        }

        public PingDspMessage(byte[] bytes) : base(bytes)
        {
        }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // Skipped entirely when the device or its firmware is unknown.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);

                if (dev.IsHawkDevice())
                {
                    VersionData FILTER_UPDATE_ADDED = new VersionData(3,0,4,4);
                    string s = String.Format("{0} not supported in Firmware {1}, please upgrade to {2} or newer",
                                            nameof(PingDspMessage),
                                            dev.Firmware,
                                            FILTER_UPDATE_ADDED);
                    // Hands the device firmware, the minimum version and the error text to
                    // FirmwareVersion.AssertSupported.
                    FirmwareVersion.AssertSupported(dev.Firmware, FILTER_UPDATE_ADDED, s);
                }
                else if (dev.IsQuadDevice())
                {
                    VersionData RELEASED = new VersionData(2, 2, 7, 18);
                    string s = String.Format("{0} not supported in Firmware {1}, please upgrade to {2} or newer",
                                            nameof(PingDspMessage),
                                            dev.Firmware,
                                            RELEASED);
                    FirmwareVersion.AssertSupported(dev.Firmware, RELEASED, s);
                }
            }
        }
    }

    class PingDspResponse : Message
    {
        public bool IsSuccess { get; private set; }
        /// <summary>
        /// This chains with null, so the parsing constructor leaves IsSuccess false and the code as
        /// PARSING_ERROR before Initialize builds an empty payload.
        /// </summary>
        public PingDspResponse() : this(null)
        {
            Initialize((ushort)MessageType.PING_DSP_RSP, 0);
        }

        ResponseCode m_resp_code = ResponseCode.PARSING_ERROR;
        public PingDspResponse(byte[] bytes) : base(bytes)
        {
            // The code sits at byte 7, not 6, so the frame needs 8 bytes.
            if (bytes != null && bytes.Length >= 7+1)
            {
                int val = ToByte(7);
                if(Enum.IsDefined(typeof(ResponseCode), val))
                {
                    m_resp_code = (ResponseCode)val;
                    // IsSuccess only means a defined code was read; the code itself may still
                    // report a failure.
                    IsSuccess = true;
                }
            }
        }

        public ResponseCode GetDspResponse()
        {
            return m_resp_code;
        }
    }
}

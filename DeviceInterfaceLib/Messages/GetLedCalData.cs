/*
 * Requests LED calibration data and decodes the reply. The request's compatibility check sets a
 * minimum firmware for Hawk devices and for Quad devices on USB. The reply parser reads a response
 * code at offset 6, then picks the Hawk or Quad layout by the payload size in the header. It reads
 * float fields one after another from offset 7 and passes back a LedCalData subclass through a ref
 * parameter.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    class GetLedCalDataMessage : Message
    {
        public GetLedCalDataMessage() : base() {
            Initialize((ushort)MessageType.GET_LED_CAL_DATA_REQ, 0);
        }

        public GetLedCalDataMessage(byte[] bytes) : base(bytes) {  }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // Without a device or its firmware no check runs at all, not even the base one.
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            if (dev.IsHawkDevice())
            {
                // Only Hawk devices and Quad devices get a version floor here; other device kinds
                // pass after the base check.
                FirmwareVersion.AssertSupported(dev.Firmware, new VersionData(3, 0, 4, 8), "");
            }
            else if (dev.IsQuadDevice() &&
                    dev.ConnectionType == Networking.ConnectType.USB)
            {
                // LED Cal Data is only supported on certain drivers over USB
                // It is always supported over Ethernet    
                FirmwareVersion.AssertSupported(dev.Firmware, new VersionData(2, 2, 7, 21), "");
            }
        }
    }

    class GetLedCalDataResponse : Message
    {
        /// <summary>
        /// Payload sizes that select a layout: 25 + 4 * 126 = 529 bytes for Hawk, and 25 + 4 * 4 =
        /// 41 for Quad, which is one response-code byte plus the ten 4-byte floats ParseQuadLedData
        /// reads.
        /// </summary>
        private const UInt32 HawkDataSize = 25 + 4 * 126;
        private const UInt32 QuadDataSize = 25 + 4 * 4;
        public GetLedCalDataResponse() : this(null) {
            Initialize((ushort)MessageType.GET_LED_CAL_DATA_RSP, 0);
        }

        public GetLedCalDataResponse(byte[] bytes) : base(bytes) { }

        public LedCalData GetLedCalData() {
            try
            {
                LedCalData data = new LedCalData();

                // The code byte is read before any size check, so a DSP_NOT_ALIVE reply is
                // recognised whatever its length and skips parsing without IsDataValid being set.
                data.response_code = (ResponseCode)ToByte(6);
                if (data.response_code == ResponseCode.DSP_NOT_ALIVE)
                {
                    data.is_quad_asleep = true;
                }
                else
                {
                    UInt32 messageDataSize = this.SizeFromHeader();
                    if (messageDataSize == HawkDataSize)
                    {
                        ParseHawkLedData(ref data);
                    }
                    else if (messageDataSize == QuadDataSize)
                    {
                        ParseQuadLedData(ref data);
                    }
                    else
                    {
                        // A size that matches neither layout is only logged; the returned object
                        // carries the response code but IsDataValid is not set.
                        Logger.Error("Unexpected message sizee in GetLedCalDataResponse: " +
                            String.Format("expected {0} or {1} but got {2}", QuadDataSize, HawkDataSize, messageDataSize));
                    }
                }
                return data;
            }
            catch
            {
                // Any exception while reading yields a fresh object whose only set field is
                // PARSING_ERROR, so callers never see a half-filled result from this path.
                Logger.LogAndPrintLine("Exception parsing LED Cal Data", System.ConsoleColor.Red);
                return new LedCalData { response_code = ResponseCode.PARSING_ERROR };
            }
        }

        private void ParseHawkLedData(ref LedCalData led_data)
        {
            // The subclass is built from led_data and then assigned back through ref, so the
            // caller's variable ends up holding the Hawk object.
            LedCalDataHawk led_data_hawk = new LedCalDataHawk(led_data);
            int index = 7;

            // Rails are read in a fixed order (left low, left high, right low, right high), and
            // ParseRailData advances index through ref; reordering these lines would shift every
            // later field.
            led_data_hawk.LeftLowRail = ParseRailData(led_data_hawk.LeftLowRail, ref index);
            led_data_hawk.LeftHighRail = ParseRailData(led_data_hawk.LeftHighRail, ref index);
            led_data_hawk.RightLowRail = ParseRailData(led_data_hawk.RightLowRail, ref index);
            led_data_hawk.RightHighRail = ParseRailData(led_data_hawk.RightHighRail, ref index);
            led_data = led_data_hawk;
            led_data.IsDataValid = true;
        }

        private LedRailDataHawk ParseRailData(LedRailDataHawk rail, ref int offset)
        {
            // Each rail takes three scalar floats, then its InboardCur, AreaCur and OutboardCur
            // arrays, each filled to its own length. offset grows 4 bytes per float, so the next
            // rail starts where this one ended. The rail passed in is filled and returned.
            rail.TargetCur = ToFloat(offset);
            offset += sizeof(float);
            rail.SetVolt = ToFloat(offset);
            offset += sizeof(float);
            rail.MeasVolt = ToFloat(offset);
            offset += sizeof(float);

            for (int i = 0; i < rail.InboardCur.Length; i++)
            {
                rail.InboardCur[i] = ToFloat(offset);
                offset += sizeof(float);
            }

            for (int i = 0; i < rail.AreaCur.Length; i++)
            {
                rail.AreaCur[i] = ToFloat(offset);
                offset += sizeof(float);
            }

            for (int i = 0; i < rail.OutboardCur.Length; i++)
            {
                rail.OutboardCur[i] = ToFloat(offset);
                offset += sizeof(float);
            }

            return rail;
        }

        private void ParseQuadLedData(ref LedCalData led_data)
        {
            // Quad returns 4 currents per rail - return type needs to be type-casted to Quad so atleast the base data is returned in 
            // case we dont want to use the Quad data
            LedCalDataQuad led_data_quad = new LedCalDataQuad(led_data);

            // Layout from offset 7: low-rail voltage and its four corner currents, then high-rail
            // voltage and its four currents. That is ten floats, leaving offset at 47.
            int offset = 7;
            led_data_quad.low_rail_voltage = ToFloat(offset);
            offset += sizeof(float);

            led_data_quad.top_left_low_rail_current = ToFloat(offset);
            offset += sizeof(float);
            led_data_quad.top_right_low_rail_current = ToFloat(offset);
            offset += sizeof(float);
            led_data_quad.bottom_left_low_rail_current = ToFloat(offset);
            offset += sizeof(float);
            led_data_quad.bottom_right_low_rail_current = ToFloat(offset);
            offset += sizeof(float);

            led_data_quad.high_rail_voltage = ToFloat(offset);
            offset += sizeof(float);

            led_data_quad.top_left_high_rail_current = ToFloat(offset);
            offset += sizeof(float);
            led_data_quad.top_right_high_rail_current = ToFloat(offset);
            offset += sizeof(float);
            led_data_quad.bottom_left_high_rail_current = ToFloat(offset);
            offset += sizeof(float);
            led_data_quad.bottom_right_high_rail_current = ToFloat(offset);
            offset += sizeof(float);

            led_data = led_data_quad;
            led_data.IsDataValid = true;
        }
    }
}

/*
 * Asks the device for open connection counts per port and decodes the list. Compatibility differs
 * by family: Hawk firmware goes through AssertUnsupported against the latest Hawk version, while
 * Quad firmware must meet a minimum version. GetConnsData reads the payload as back-to-back 4-byte
 * records. Each record holds a 16-bit port, a byte of available connections and a byte of maximum
 * connections, and each is added to an OpenConnectionsData.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    class GetOpenConnectionsMessage : Message
    {

        public GetOpenConnectionsMessage() : this(null)
        {
            Initialize((ushort)MessageType.GET_OPEN_CONNECTIONS_REQ, 0);
        }

        public GetOpenConnectionsMessage(byte[] bytes) : base(bytes) { }

        public override void ValidateCompatibility(DeviceInfo dev) {
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            if (dev.IsHawkDevice())
            {
                var msg = "GetOpenConnectionsMessage not supported in Hawk FW Version " + dev.Firmware.ToString();
                FirmwareVersion.AssertUnsupported(dev.Firmware, FirmwareVersion.latestHawk, msg);
            }
            else if (dev.IsQuadDevice())
            {
                // This is the Quad minimum version, which the error text also offers as the
                // upgrade target.
                VersionData add_min_fw = new VersionData()
                {
                    TivaMajorNumber = 2,
                    TivaMinorNumber = 2,
                    TivaReleaseNumber = 7,
                    TivaBuildNumber = 14
                };
                var msg = "GetOpenConnectionsMessage not supported in FW Version " + dev.Firmware.ToString() +
                    " - please upgrade to " + add_min_fw.ToString() + " or newer.";
                FirmwareVersion.AssertSupported(dev.Firmware, add_min_fw, msg);
            }
        }
    }

    class GetOpenConnectionsResponse : Message
    {
        /// <summary>
        /// The record count is capped at 16, so the payload may hold at most 64 bytes.
        /// </summary>
        const int MAX_PORTS_IN_RESPONSE = 16;

        const int SIZE_OF_CONNS_STRUCT = 4;
        const int OFFSET_PORT_NUM = 0;
        const int OFFSET_CONNS_AVAIL = 2;
        const int OFFSET_MAX_CONNS = 3;

        public GetOpenConnectionsResponse() : this(null)
        {
            Initialize((ushort)MessageType.GET_OPEN_CONNECTIONS_RSP, 0);
        }

        public GetOpenConnectionsResponse(byte[] bytes) : base(bytes) { }

        public OpenConnectionsData GetConnsData() {
            var conns_data = new OpenConnectionsData();

            try {
                var message_data_size = this.SizeFromHeader();
                var port_count = (int)(message_data_size / SIZE_OF_CONNS_STRUCT);
                var offset_to_data = 6;

                // The payload must hold at least one record and only whole records: 12 bytes give
                // 3 ports, while 10 bytes are rejected.
                if ((message_data_size < SIZE_OF_CONNS_STRUCT) ||
                    (message_data_size % SIZE_OF_CONNS_STRUCT) != 0)
                {
                    throw new NotSupportedException("The message body size is less than expected " + 
                        String.Format("for {0}. Actual size was {1} bytes.", "GetOpenConnectionsResponse", message_data_size));
                }

                if (port_count > MAX_PORTS_IN_RESPONSE)
                {
                    throw new NotSupportedException("Too many ports for GetOpenConnectionsResponse: " +
                        String.Format("Reported {0}, max is {1}.", port_count, MAX_PORTS_IN_RESPONSE));
                }

                // index steps 0, 4, 8, and so on, so with 3 ports the records start at offsets 6,
                // 10 and 14.
                for (var index = 0; index < port_count * SIZE_OF_CONNS_STRUCT; index += SIZE_OF_CONNS_STRUCT)
                {
                    var port = ToUInt16(offset_to_data + index, false);
                    var connections_avail = ToByte(offset_to_data + index + OFFSET_CONNS_AVAIL);
                    var max_connections = ToByte(offset_to_data + index + OFFSET_MAX_CONNS);
                    conns_data.AddPort(port, connections_avail, max_connections);
                }

                conns_data.IsValid = true;
            }
            catch (Exception ex) {
                // Size errors and read failures are only logged. The object is returned without
                // IsValid set, still holding any ports added before the failure.
                Logger.LogLine("Exception parsing a GetOpenConnectionsResponse: " + ex.Message);
            }

            return conns_data;
        }
    }
}

/*
 * Requests the device temperature; the reply is decoded once, in the constructor that takes bytes.
 */
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Messages
{
    class GetTemperatureMessage : Message
    {
        public GetTemperatureMessage() : this(null) {
            Initialize((ushort)MessageType.GET_TEMPERATURE_REQ, 0);
        }
        public GetTemperatureMessage(byte[] bytes) : base(bytes) { }
    }

    class GetTemperatureResponse : Message
    {
        int m_temperature_C;

        public GetTemperatureResponse() : base()
        {
            // int.MinValue marks "no reading"; GetTemperatureC returns it unless a reply with
            // status 1 was parsed.
            m_temperature_C = int.MinValue;

            Initialize((ushort)MessageType.GET_TEMPERATURE_RSP, 2);
        }

        public GetTemperatureResponse(byte[] rcvd_data) : base(rcvd_data)
        {
            m_temperature_C = int.MinValue;

            int index = 6;
            if (ToByte(index) == 1) {    // if response code = OK etc
                index++;  // move index to temp
                // The 16-bit field at offset 7 is read as unsigned, so a raw value above 32767
                // comes back as a large positive number.
                m_temperature_C = ToUInt16(index);
            }
        }

        public int GetTemperatureC() {
            return m_temperature_C;
        }
    }
}

/*
 * Decodes an altimeter reading. GetAltimeterData reads altitude, pressure and temperature as three
 * consecutive 4-byte floats, and ToString formats a fresh decode as three lines.
 */
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetAltimeterResponse : Message
    {
        // Implementation

        public GetAltimeterResponse()
            : this(null)
        {
            Initialize((ushort)Constants.MessageType.READ_ALTIMETER_RSP, 12);
        }

        public GetAltimeterResponse(byte[] bytes) : base(bytes)
        { }

        public AltimeterData GetAltimeterData()
        {
            AltimeterData info = new AltimeterData();
            // Layout: altitude at 6, pressure at 10, temperature at 14. Together they fill the
            // 12-byte payload size given to Initialize.
            int offset = 6;

            info.altitude_ft = ToFloat(offset, false);
            offset += 4;

            info.pressure_mbar = ToFloat(offset, false);
            offset += 4;

            info.temperature_c = ToFloat(offset, false);
            offset += 4;

            // IsDataValid is set without any check of the buffer length.
            info.IsDataValid = true;

            return info;
        }

        public override string ToString()
        {
            AltimeterData alt = GetAltimeterData();
            return alt.altitude_ft.ToString() + " ft.\n" + alt.pressure_mbar.ToString() + " mbar\n" + alt.temperature_c.ToString() + " deg. C";
        }
    }

    


}

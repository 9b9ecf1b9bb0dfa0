/*
 * Decodes an accelerometer response. The byte-array constructor reads a validity flag and five
 * floats from the received buffer into an AccelerometerData, and GetAccelData hands that object
 * back. The parameterless constructor instead builds an outgoing response with an empty payload,
 * so the data object stays as newly created.
 */
using System;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{

    /* ---------------------------------------------------------
     * GetAccelerometerResponse
     * 
     * GCHawk message for receiving accelerometer data
     */

    internal class GetAccelerometerResponse : Message
    {
        AccelerometerData m_data = new AccelerometerData();

        public GetAccelerometerResponse()
        {
            Initialize((ushort)Constants.MessageType.GET_ACCELEROMETER_DATA_RSP, 0);
        }

        public GetAccelerometerResponse(byte[] rcvd_data) : base(rcvd_data)
        {
            int i = 6;

            // 27 bytes is the minimum: the flag at index 6 plus five 4-byte floats (6 + 1 + 20). A
            // shorter buffer leaves every field untouched.
            if (rcvd_data.Length >= 27)
            {
                if (rcvd_data[i++] == 1)
                {
                    m_data.IsDataValid = true;
                }
                // The floats are read only when the flag byte was exactly 1. Any other value
                // leaves pitch, roll and the three axes at their defaults. BitConverter.ToSingle
                // uses the machine's byte order.
                if (m_data.IsDataValid)
                {
                    m_data.pitch_deg = System.BitConverter.ToSingle(rcvd_data, i);
                    i += 4;
                    m_data.roll_deg = System.BitConverter.ToSingle(rcvd_data, i);
                    i += 4;
                    m_data.x_g = System.BitConverter.ToSingle(rcvd_data, i);
                    i += 4;
                    m_data.y_g = System.BitConverter.ToSingle(rcvd_data, i);
                    i += 4;
                    m_data.z_g = System.BitConverter.ToSingle(rcvd_data, i);
                    i += 4;
                }
            }
        }

        public AccelerometerData GetAccelData()
        {
            return m_data;
        }

    }
}

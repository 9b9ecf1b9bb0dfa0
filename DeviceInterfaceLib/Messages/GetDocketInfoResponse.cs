/*
 * Decodes the docket response into DeviceDocketData: nine one-byte flags from index 6, followed by
 * a 16-bit offlineDays count.
 */
using System;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetDocketInfoResponse : Message
    {
        public GetDocketInfoResponse()
                : this(null)
        {
            Initialize(4659, 0);
        }

        public GetDocketInfoResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public DeviceDocketData GetDocketData()
        {
            DeviceDocketData docketData = new DeviceDocketData();
            int ipos = 6;

            // Each flag is true only for exactly 0x01. The post-increment reads a byte and then
            // moves on, so the flags occupy 6 to 14 and offlineDays occupies 15 to 16.
            docketData.locked = (ToByte(ipos++) == 0x01);
            docketData.clubMode = (ToByte(ipos++) == 0x01);
            docketData.puttMode = (ToByte(ipos++) == 0x01);
            docketData.clubTrial = ToByte(ipos++) == 0x01;
            docketData.puttTrial = ToByte(ipos++) == 0x01;
            docketData.golfBall = ToByte(ipos++) == 0x01;
            docketData.soccerBall = ToByte(ipos++) == 0x01;
            docketData.soccerBiDir = ToByte(ipos++) == 0x01;
            docketData.offlinePerm = ToByte(ipos++) == 0x01;
            docketData.offlineDays = ToUInt16(ipos, false);
            ipos += Sizeof(typeof(UInt16));
            // isValid is set without any check of the buffer length.
            docketData.isValid = true;
            return docketData;
        }

    }
}

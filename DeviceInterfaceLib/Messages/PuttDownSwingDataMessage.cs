using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Maps putter down-swing data to and from a 45-byte payload made of eleven 4-byte fields and
    /// one trailing byte. The trailing byte is the algorithm type. The getter and setter walk the
    /// same order from offset 6, so the size, the getter and the setter must change together.
    /// </summary>
    class PuttDownSwingDataMessage : Message
    {
        public PuttDownSwingDataMessage() : this(null)
        {
            // 11 × 4 + 1 = 45 payload bytes, giving a 51-byte frame.
            Initialize((ushort)MessageType.PUTT_DOWN_SWING_DATA_EVENT_MSG,
                       4 + 4 + 4 + 4 + 4 + 4 + 
                       4 +         4 + 
                       4 +            4 +
                       4 +
                       1);
        }
        public PuttDownSwingDataMessage(byte[] bytes) : base(bytes)
        {
        }

        public PuttDownSwingData GetPuttDownSwingData()
        {
            PuttDownSwingData data = new PuttDownSwingData();
            int offset = 6;
            // The four-byte fields run from offset 6 to 46, so ClosingRateDegSec sits at 46.
            data.TimeSinceContactMS     = ToUInt32(offset); offset += 4;
            data.ShotNumber             = ToUInt32(offset); offset += 4;
            data.ClubSpeedMPH           = ToFloat(offset); offset += 4;
            data.VerticalPathDeg        = ToFloat(offset); offset += 4;
            data.HorizontalPathDeg      = ToFloat(offset); offset += 4;
            data.FaceAngleDeg           = ToFloat(offset); offset += 4;
            data.LieDeg                 = ToFloat(offset); offset += 4;
            data.LoftDeg                = ToFloat(offset); offset += 4;
            data.HorizontalImpact_mm    = ToFloat(offset); offset += 4;
            data.VerticalImpact_mm      = ToFloat(offset); offset += 4;
            data.ClosingRateDegSec      = ToFloat(offset); offset += 4;
            // Byte 50 is cast straight to the enum, so a value the enum does not define is kept as
            // is.
            data.Algorithm              = (PuttDownSwingData.AlgorithmType) ToByte(offset); offset++;
            return data;
        }

        public void SetPuttDownSwingData(PuttDownSwingData data)
        {
            int offset = 6;
            SetField(data.TimeSinceContactMS, offset); offset += 4;
            SetField(data.ShotNumber, offset); offset += 4;
            SetField(data.ClubSpeedMPH, offset); offset += 4;
            SetField(data.VerticalPathDeg, offset); offset += 4;
            SetField(data.HorizontalPathDeg, offset); offset += 4;
            SetField(data.FaceAngleDeg, offset); offset += 4;
            SetField(data.LieDeg, offset); offset += 4;
            SetField(data.LoftDeg, offset); offset += 4;
            SetField(data.HorizontalImpact_mm, offset); offset += 4;
            SetField(data.VerticalImpact_mm, offset); offset += 4;
            SetField(data.ClosingRateDegSec, offset); offset += 4;
            // Writes the algorithm as one byte; values above 255 would be truncated by the cast.
            data_[offset] = (byte)data.Algorithm; offset++;
        }
    }
}

using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Maps a putt ball result to and from a 60-byte payload of 15 four-byte fields. Two unsigned
    /// counters come first, then 13 floats, all in host byte order. GetBallData and SetBallData
    /// walk the fields in the same order from offset 6, so adding or moving a field means changing
    /// both methods and the payload size together.
    /// </summary>
    class PuttBallDataMessage : Message
    {
        public PuttBallDataMessage() : this(null)
        {
            // 60 is 15 fields times 4 bytes, giving a 66-byte frame.
            Initialize((ushort)MessageType.PUTT_BALL_DATA_EVENT_MSG,
                       60);
        }
        public PuttBallDataMessage(byte[] bytes) : base(bytes)
        {
        }

        /// <summary>
        /// Needs a frame of at least 66 bytes. Fields sit 4 bytes apart, so for example StimpFt is
        /// at 6 + 13 × 4 = 58.
        /// </summary>
        public PuttBallData GetBallData()
        {
            PuttBallData data = new PuttBallData();
            int offset = 6;
            data.TimeSinceContact_ms            = ToUInt32(offset); offset +=4;
            data.ShotNumber                     = ToUInt32(offset); offset +=4;
            data.BallSpeedMPH                   = ToFloat(offset);  offset +=4;
            data.LaunchAngleDeg                 = ToFloat(offset);  offset +=4;
            data.LaunchSpinTotalRPM             = ToFloat(offset);  offset +=4;
            data.LaunchSpinAxisDeg              = ToFloat(offset);  offset +=4;
            data.CarryDistance_mm               = ToFloat(offset);  offset +=4;
            data.IdealBallSpinRPM               = ToFloat(offset);  offset +=4;
            data.SkidDistance_mm                = ToFloat(offset);  offset +=4;
            data.FullRollSpinRPM                = ToFloat(offset);  offset +=4;
            data.TotalEstimatedDistance_mm      = ToFloat(offset);  offset +=4;
            data.AzimuthDeflectionDeg           = ToFloat(offset);  offset +=4;
            data.DecelerationAfterRoll_mpss     = ToFloat(offset);  offset +=4;
            data.StimpFt                        = ToFloat(offset);  offset +=4;
            // Last field, at offset 62, ending at 66.
            data.TimeToFullRollSec              = ToFloat(offset);  offset +=4;
            return data;
        }

        /// <summary>
        /// Writes into the existing buffer, so Initialize or a long enough wrapped frame must come
        /// first.
        /// </summary>
        public void SetBallData(PuttBallData data)
        {
            int offset = 6;
            SetField(data.TimeSinceContact_ms, offset); offset +=4;
            SetField(data.ShotNumber, offset); offset +=4;
            SetField(data.BallSpeedMPH, offset); offset +=4;
            SetField(data.LaunchAngleDeg, offset); offset +=4;
            SetField(data.LaunchSpinTotalRPM, offset); offset +=4;
            SetField(data.LaunchSpinAxisDeg, offset); offset +=4;
            SetField(data.CarryDistance_mm, offset); offset +=4;
            SetField(data.IdealBallSpinRPM, offset); offset +=4;
            SetField(data.SkidDistance_mm, offset); offset +=4;
            SetField(data.FullRollSpinRPM, offset); offset +=4;
            SetField(data.TotalEstimatedDistance_mm, offset); offset +=4;
            SetField(data.AzimuthDeflectionDeg, offset); offset +=4;
            SetField(data.DecelerationAfterRoll_mpss, offset); offset +=4;
            SetField(data.StimpFt, offset); offset +=4;
            SetField(data.TimeToFullRollSec, offset); offset +=4;
        }
    }
}

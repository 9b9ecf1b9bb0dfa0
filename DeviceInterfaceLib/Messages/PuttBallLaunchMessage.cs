using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Maps putt launch data to and from a 32-byte payload of eight 4-byte fields. The fields are
    /// two unsigned counters, speed, angle and azimuth, then a start position as X, Y and Z floats.
    /// The getter and setter use the same order from offset 6.
    /// </summary>
    class PuttBallLaunchMessage : Message
    {
        public PuttBallLaunchMessage() : this(null)
        {
            // Eight 4-byte fields make 32 bytes, giving a 38-byte frame.
            Initialize((ushort)MessageType.PUTT_BALL_LAUNCH_EVENT_MSG, 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4);
        }
        public PuttBallLaunchMessage(byte[] bytes) : base(bytes)
        {
        }

        /// <summary>
        /// Fields run from offset 6 to 34; the frame must hold at least 38 bytes.
        /// </summary>
        public PuttBallLaunch GetBallLaunch()
        {
            PuttBallLaunch data = new PuttBallLaunch();
            int offset = 6;
            data.TimeSinceContact_ms = ToUInt32(offset); offset +=4;
            data.ShotNumber = ToUInt32(offset); offset += 4;
            data.BallSpeedMPH = ToFloat(offset); offset += 4;
            data.LaunchAngleDeg = ToFloat(offset); offset += 4;
            data.AzimuthDeg = ToFloat(offset); offset += 4;
            data.WorldStartXmm = ToFloat(offset); offset += 4;
            data.WorldStartYmm = ToFloat(offset); offset += 4;
            data.WorldStartZmm = ToFloat(offset); offset += 4;
            return data;
        }

        /// <summary>
        /// Writes into the existing buffer, which needs at least 38 bytes.
        /// </summary>
        public void SetBallLaunch(PuttBallLaunch data)
        {
            int offset = 6;
            SetField(data.TimeSinceContact_ms, offset); offset += 4;
            SetField(data.ShotNumber, offset); offset += 4;
            SetField(data.BallSpeedMPH, offset); offset += 4;
            SetField(data.LaunchAngleDeg, offset); offset += 4;
            SetField(data.AzimuthDeg, offset); offset += 4;
            SetField(data.WorldStartXmm, offset); offset += 4;
            SetField(data.WorldStartYmm, offset); offset += 4;
            SetField(data.WorldStartZmm, offset); offset += 4;
        }

    }
}

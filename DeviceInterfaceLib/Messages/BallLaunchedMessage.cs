/*
 * Converts a ball launch record to and from an event payload of eleven 4-byte fields laid out
 * straight after the header. GetBallLaunch and SetBallLaunch walk the same offsets in the same
 * order, so adding, removing or moving a field means changing both.
 */
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// A message that is sent to a Mevo*. <br />
    /// Use this to when ball contact has been detected using 
    /// external launch monitor.
    /// <para/>
    /// *Incompatable with most models. See DeviceInfo.IsMevoDevice().
    /// </summary>
    class BallLaunchedMessage : Message
    {
        /// <summary>
        /// The 44 bytes are eleven fields of four bytes each.
        /// </summary>
        public BallLaunchedMessage() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.BALL_LAUNCH_EVENT_MSG, 44);
        }
        public BallLaunchedMessage(byte[] bytes) : base(bytes) { }
        public BallLaunch GetBallLaunch()
        {
            // index past the header
            var data = new BallLaunch();
            // Each field advances the index by four. Floats also use sizeof(uint) because a float
            // is four bytes too, so the eleventh field ends at Len_Header + 44.
            int index = Message.Len_Header;

            data.TimeSinceContact_ms = ToUInt32(index);
            index += sizeof(uint);
            data.ShotNumber = ToUInt32(index);
            index += sizeof(uint);
            data.BallSpeedMPH = ToFloat(index);
            index += sizeof(uint);
            data.LaunchAngleDeg = ToFloat(index);
            index += sizeof(uint);
            data.AzimuthDeg = ToFloat(index);
            index += sizeof(uint);
            data.BackSpinRPM = ToFloat(index);
            index += sizeof(uint);
            data.SideSpinRPM = ToFloat(index);
            index += sizeof(uint);
            // The launch flags sit between the spin values and the start coordinates, and they are
            // read as an unsigned integer, not a float.
            data.LaunchFlags = ToUInt32(index);
            index += sizeof(uint);
            data.WorldStartXmm = ToFloat(index);
            index += sizeof(uint);
            data.WorldStartYmm = ToFloat(index);
            index += sizeof(uint);
            data.WorldStartZmm = ToFloat(index);
            index += sizeof(uint);
            return data;
        }
        public void SetBallLaunch(BallLaunch data)
        {
            // index past the header
            int index = Message.Len_Header;

            // Writes in the order GetBallLaunch reads. The final increment leaves index at the end
            // of the payload, with nothing after it.
            SetField(data.TimeSinceContact_ms, index);
            index += sizeof(uint);
            SetField(data.ShotNumber, index);
            index += sizeof(uint);
            SetField(data.BallSpeedMPH, index);
            index += sizeof(uint);
            SetField(data.LaunchAngleDeg, index);
            index += sizeof(uint);
            SetField(data.AzimuthDeg, index);
            index += sizeof(uint);
            SetField(data.BackSpinRPM, index);
            index += sizeof(uint);
            SetField(data.SideSpinRPM, index);
            index += sizeof(uint);
            SetField(data.LaunchFlags, index);
            index += sizeof(uint);
            SetField(data.WorldStartXmm, index);
            index += sizeof(uint);
            SetField(data.WorldStartYmm, index);
            index += sizeof(uint);
            SetField(data.WorldStartZmm, index);
            index += sizeof(uint);
        }
    }
}

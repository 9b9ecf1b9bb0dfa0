using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Holds a saved shot frame, typed as ball or club, and copies its payload out as raw bytes.
    /// </summary>
    class SaveShotDataMessage : Message
    {
        /// <summary>
        /// Any shot type other than SHOT_TYPE_BALL becomes a club frame; Initialize allocates the
        /// full 48 MB payload at once.
        /// </summary>
        public SaveShotDataMessage(byte shot_type) : this(null)
        {
            if (shot_type == MessageConstants.SHOT_TYPE_BALL)
                Initialize((ushort)MessageType.BALL_SHOT_EVENT_MSG, MAX_SAVED_SHOT_SIZE);
            else
                Initialize((ushort)MessageType.CLUB_SHOT_EVENT_MSG, MAX_SAVED_SHOT_SIZE);

        }
        public SaveShotDataMessage(byte[] bytes) : base(bytes)
        {
        }

        const int MAX_SAVED_SHOT_SIZE = 50331648; // 48 MB

        /// <summary>
        /// Takes the payload length from the buffer size, not from the header's size field. Status
        /// is set to OK for every frame.
        /// </summary>
        public SaveShotData GetShot()
        {
            SaveShotData ret = new SaveShotData();
            uint shotDataSz = (uint)(data_.Length - 6);
            ret.data = new byte[shotDataSz];
            System.Buffer.BlockCopy(data_, 6, ret.data, 0, (int)shotDataSz);
            ret.status = ResponseCode.OK;
            return ret;
        }
    }
}

/*
 * Defines fixed-layout device messages as Message subclasses. Each parameterless constructor sets
 * the type and payload size, and each byte-array constructor wraps received bytes. Readers pull
 * fields by absolute offset, with the payload starting at byte 6. The outgoing requests, the
 * picture request and the variable-length ping, write their payload into data_ right after
 * Initialize.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class SpinDataMessage : Message
    {
        public SpinDataMessage() { Initialize((ushort)MessageType.SPIN_EVENT_MSG, 16); }
        public SpinDataMessage(byte[] bytes) : base(bytes) { }
    }

    /// <summary>
    /// Payload: ball status, handedness, club mode, putt mode, number of balls, then up to 10 ball points (x, y).
    /// </summary>
    class StatusChangedMessage : Message
    {
        const int MaxBalls = 10;

        /// <summary>
        /// The payload is 5 status bytes plus 4 bytes for each of up to 10 balls: 5 + 10 * 4 = 45.
        /// </summary>
        public StatusChangedMessage() { Initialize((ushort)MessageType.STATUS_CHANGED_EVENT_MSG, 5 + MaxBalls * 4); }
        public StatusChangedMessage(byte[] bytes) : base(bytes) { }

        public StatusData.BallStatus GetStatus() { return (StatusData.BallStatus)ToByte(6); }
        public StatusData.ShotDirection Handedness() { return (StatusData.ShotDirection)ToByte(7); }
        public StatusData.ClubMode BallAndClubMode() { return (StatusData.ClubMode)ToByte(8); }
        public StatusData.PuttMode PuttingMode() { return (StatusData.PuttMode)ToByte(9); }
        /// <summary>
        /// Clamped to MaxBalls, so a count byte of 12 still reads only 10 points.
        /// </summary>
        public Int32 NumberOfBalls() { return Math.Min((int)ToByte(10), MaxBalls); }

        public List<HitZoneData.PixelPoint> GetBallsInHittingZone()
        {
            var balls = new List<HitZoneData.PixelPoint>();
            for (int i = 0; i < NumberOfBalls(); i++)
            {
                // Each point takes 4 bytes, X then Y as 16-bit values: ball 0 sits at 11 and 13,
                // ball 1 at 15 and 17.
                balls.Add(new HitZoneData.PixelPoint { X = ToUInt16(11 + i * 4), Y = ToUInt16(13 + i * 4) });
            }
            return balls;
        }

        public StatusData GetData()
        {
            return new StatusData
            {
                Status = GetStatus(),
                Handedness = Handedness(),
                BallAndClubMode = BallAndClubMode(),
                PuttingMode = PuttingMode(),
                BallsInHittingZone = GetBallsInHittingZone()
            };
        }
    }

    /// <summary>
    /// Response to the old (non Diffie-Hellman) unlock: app key status, locale status, days left.
    /// </summary>
    class UnlockDeviceResponse : Message
    {
        public enum AppKeyStatus : byte { FAILED = 0, OK = 1 }
        public enum LocaleStatus : byte { FAILED = 0, OK = 1 }

        public UnlockDeviceResponse() { Initialize((ushort)MessageType.GCQ_UNLOCK_RSP, MessageConstants.GCQ_UNLOCK_RSP_MSG_SZ); }
        public UnlockDeviceResponse(byte[] bytes) : base(bytes) { }

        public AppKeyStatus GetAppKeyStatus() { return (AppKeyStatus)ToByte(6); }
        public LocaleStatus GetLocaleStatus() { return (LocaleStatus)ToByte(7); }
        public float GetDaysLeft() { return ToFloat(8); }
    }

    /// <summary>
    /// Payload: the picture parameters as System.Text.Json text.
    /// </summary>
    class TakePictureMessage : Message
    {
        public TakePictureMessage(TakePictureParametersHawk takePicParams) : this(JsonSerializer.Serialize(takePicParams)) { }

        public TakePictureMessage(TakePictureParameters takePicParams) : this(JsonSerializer.Serialize(takePicParams)) { }

        public TakePictureMessage(string json)
        {
            // Sizes the payload in UTF-8 bytes, not characters, so "é" counts as 2.
            int length = Encoding.UTF8.GetByteCount(json);
            Initialize((ushort)MessageType.TAKE_PICTURE_REQ, (uint)length);
            SetString(json, data_, 6, length);
        }
    }

    class TakePictureResponse : Message
    {
        public TakePictureResponse() { Initialize((ushort)MessageType.TAKE_PICTURE_RSP, 1); }
    }

    /// <summary>
    /// Payload: data length, then the data the device echoes back.
    /// </summary>
    class VariablePingMessage : Message
    {
        public VariablePingMessage(uint length, byte[] data)
        {
            // The payload is the 4-byte length plus the data. The length goes at 6 and the data at
            // 10. data must hold at least length bytes or the copy throws.
            Initialize((ushort)MessageType.VARIABLE_PING_REQ, 4 + length);
            SetField(length, 6);
            Buffer.BlockCopy(data, 0, data_, 10, (int)length);
        }
    }

    /// <summary>
    /// Payload: response code, data length, the echoed data.
    /// </summary>
    class VariablePingResponse : Message
    {
        public VariablePingResponse() { Initialize((ushort)MessageType.VARIABLE_PING_RSP, 5); }
        public VariablePingResponse(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// Needs the code byte and the 4-byte length, 11 bytes in all, before it reads the code.
        /// </summary>
        public bool IsSuccess { get { return data_.Length >= 11 && ToByte(6) == (byte)ResponseCode.OK; } }

        public bool CompareToSentData(byte[] sent)
        {
            // Matches only when the echoed length, the message size and the bytes all agree with
            // the sent data. For example, 3 sent bytes need length 3, 14 bytes in all, and bytes
            // 11 to 13 equal to them.
            return ToUInt32(7) == sent.Length && data_.Length == 11 + sent.Length
                && data_.AsSpan(11).SequenceEqual(sent);
        }
    }
}

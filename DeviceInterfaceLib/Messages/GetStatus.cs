/*
 * Requests ball and club status with the ball-placement message types. The reply is exposed
 * through accessors that each wrap data_ in a new StatusChangedMessage and call its matching
 * method, so both reply types share one decoder and no parsing happens here.
 */
using System;
using System.Collections.Generic;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetStatusMessage : Message
    {
        public GetStatusMessage() : this(null) {
            Initialize((ushort)MessageType.GET_BALL_PLACEMENT_REQ, 0);
        }
        public GetStatusMessage(byte[] bytes) : base(bytes) { }
    }

    class GetStatusResponse : Message
    {
        public GetStatusResponse() : this(null) {
            Initialize((ushort)MessageType.GET_BALL_PLACEMENT_RSP, 45);
        }

        public GetStatusResponse(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// Each accessor builds a fresh wrapper, so every call parses the buffer again, and reading
        /// several fields repeats the work.
        /// </summary>
        public StatusData GetData() {
            return new StatusChangedMessage(data_).GetData();
        }

        public StatusData.BallStatus GetStatus() {
            return new StatusChangedMessage(data_).GetStatus();
        }

        public StatusData.ShotDirection Handedness() {
            return new StatusChangedMessage(data_).Handedness();
        }

        public StatusData.ClubMode BallAndClubMode() {
            return new StatusChangedMessage(data_).BallAndClubMode();
        }

        public Int32 NumberOfBalls() {
            return new StatusChangedMessage(data_).NumberOfBalls();
        }

        public List<HitZoneData.PixelPoint> GetBallsInHittingZone() {
            return new StatusChangedMessage(data_).GetBallsInHittingZone();
        }

        public StatusData.PuttMode PuttingMode() {
            return new StatusChangedMessage(data_).PuttingMode();
        }

        public override String ToString()
        {
            return new StatusChangedMessage(data_).GetData().ToString();
        }
    }
}

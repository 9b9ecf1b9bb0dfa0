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

        public StatusData GetData() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.GetData();
        }

        public StatusData.BallStatus GetStatus() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.GetStatus();
        }

        public StatusData.ShotDirection Handedness() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.Handedness();
        }

        public StatusData.ClubMode BallAndClubMode() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.BallAndClubMode();
        }

        public Int32 NumberOfBalls() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.NumberOfBalls();
        }

        public List<HitZoneData.PixelPoint> GetBallsInHittingZone() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.GetBallsInHittingZone();
        }

        public StatusData.PuttMode PuttingMode() {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.PuttingMode();
        }

        public override String ToString()
        {
            StatusChangedMessage s = new StatusChangedMessage(data_);
            return s.GetData().ToString();
        }
    }
}

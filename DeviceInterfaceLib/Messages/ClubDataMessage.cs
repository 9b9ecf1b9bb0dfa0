using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// A message that contains club data about a golf swing. Contains the list
    /// of club data constants. Often times you only need a few pieces of data,
    /// this can help free up a lot of bandwith.
    /// 
    /// NOTE: When sending club data to the device in a ClubDataResponse message,
    /// it is recommended to set all the relevant fields yourself, otherwise the
    /// device setters will autocalculate the relevant fields.
    /// </summary>
    class ClubDataMessage : Message
    {
        public ClubDataMessage() : this((byte[])null)
        {
            // 56 is fourteen 4-byte fields.
            Initialize((int)Constants.MessageType.CLUB_EVENT_MSG, 56);
        }
        public ClubDataMessage(byte[] bytes) : base(bytes) { }
        public ClubData GetClubData()
        {
            // index past the header
            var clubData = new ClubData();
            // The order must match SetClubData. For example, club speed sits at header+8, loft at
            // header+32 and closing rate at header+52.
            int index = Message.Len_Header;

            clubData.TimeSinceContactMS = ToUInt32(index);
            index += sizeof(uint);
            clubData.ShotNumber = ToUInt32(index);
            index += sizeof(uint);
            clubData.ClubSpeedMPH = ToFloat(index);
            index += sizeof(uint);
            clubData.ClubSpeedAtImpactMPH = ToFloat(index);
            index += sizeof(uint);
            clubData.VerticalPathDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.HorizontalPathDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.FaceAngleDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.LieDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.LoftDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.HorizontalImpact_mm = ToFloat(index);
            index += sizeof(uint);
            clubData.VerticalImpact_mm = ToFloat(index);
            index += sizeof(uint);
            clubData.FAxisDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.EffectiveLoftDeg = ToFloat(index);
            index += sizeof(uint);
            clubData.ClosingRateDegSec = ToFloat(index);
            index += sizeof(uint);
            return clubData;
        }
        public void SetClubData(ClubData data)
        {
            // index past the header
            int index = Message.Len_Header;
            // Uses the same order as GetClubData, so inserting a field shifts every later one by 4
            // bytes.
            SetField(data.TimeSinceContactMS, index);
            index += sizeof(uint);
            SetField(data.ShotNumber, index);
            index += sizeof(uint);
            SetField(data.ClubSpeedMPH, index);
            index += sizeof(uint);
            SetField(data.ClubSpeedAtImpactMPH, index);
            index += sizeof(uint);
            SetField(data.VerticalPathDeg, index);
            index += sizeof(uint);
            SetField(data.HorizontalPathDeg, index);
            index += sizeof(uint);
            SetField(data.FaceAngleDeg, index);
            index += sizeof(uint);
            SetField(data.LieDeg, index);
            index += sizeof(uint);
            SetField(data.LoftDeg, index);
            index += sizeof(uint);
            SetField(data.HorizontalImpact_mm, index);
            index += sizeof(uint);
            SetField(data.VerticalImpact_mm, index);
            index += sizeof(uint);
            SetField(data.FAxisDeg, index);
            index += sizeof(uint);
            SetField(data.EffectiveLoftDeg, index);
            index += sizeof(uint);
            SetField(data.ClosingRateDegSec, index);
            index += sizeof(uint);
        }
    }
}

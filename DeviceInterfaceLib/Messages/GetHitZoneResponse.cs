using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Each zone is 30 payload bytes: flag 1, offset 1, left 2, top 2, dimensions 4, then five
    /// points of 4 bytes. The two zones make the 60-byte payload.
    /// </summary>
    internal class GetHitZoneResponse : Message
    {
        private HitZoneData zoneData_;

        public GetHitZoneResponse()
                : this(null)
        {
            // The 60-byte payload here must match the size the parsing constructor requires and
            // the layout SetHittingZone writes.
            Initialize(4614, 60);
        }

        public GetHitZoneResponse(byte[] bytes)
            : base(bytes)
        {
            uint expectedSize = 60 + PAYLOAD_OFFSET;

            zoneData_ = new HitZoneData();
            zoneData_.BallOnlyZonePoints = new System.Collections.Generic.List<HitZoneData.PixelPoint>();
            zoneData_.BallAndClubZonePoints = new System.Collections.Generic.List<HitZoneData.PixelPoint>();

            // A null or short buffer yields empty point lists and default dimensions rather than
            // an exception.
            if (bytes == null || bytes.Length < expectedSize)
            {
                zoneData_.BallOnlyZonePoints.Clear();
                zoneData_.BallAndClubZonePoints.Clear();
                return;
            }

            // Payload byte 0 sits at index 6, so the ball-only zone spans 6..35 and the
            // ball-and-club zone spans 36..65.
            int pos = 6;
            int count;

            // Skipping to the Dimensions structure.
            pos += 1; // Skip thresh_valid Flag
            pos += 1; // Skip offset value defined in firmware. Always 0x04;

            uint ball_left_offset = ToUInt16(pos, false);
            pos += 2; // Skip left offset, not used

            uint ball_top_offset = ToUInt16(pos, false);
            pos += 2; // Skip top offset, not used

            zoneData_.BallOnlyZoneDimensions.X = ToUInt16(pos, false);
            pos += 2; // Store dimension x value

            zoneData_.BallOnlyZoneDimensions.Y = ToUInt16(pos, false);
            pos += 2; // Store dimension y value

            // Skipping to points structure.
            for (count = 0; count < 4; count++)
            {
                HitZoneData.PixelPoint point;

                point.X = ToUInt16(pos, false);
                pos += 2; // Store x component of point

                point.Y = ToUInt16(pos, false);
                pos += 2; // Store y component of point

                zoneData_.BallOnlyZonePoints.Add(point);
            }

            // The firmware is waiting two bytes to write the 
            // point structure. Filling these bytes with 0 in order
            // to keep old interface functional.
            pos += 2;
            // With the skip above, this passes over the fifth ball-only point (4 bytes), which
            // puts pos at 36, the start of the machine zone.
            pos += 2;

            // Skipping to the machine zone
            pos += 1; // Skip machine_zone_valid
            pos += 1; // Skip offset value defined in firmware. Always 0x05;

            uint machine_left_offset = ToUInt16(pos, false);
            pos += 2; // Skip left offset, not used

            uint machine_top_offset = ToUInt16(pos, false);
            pos += 2; // Skip top offset, not used

            zoneData_.BallAndClubZoneDimensions = new HitZoneData.PixelPoint();

            zoneData_.BallAndClubZoneDimensions.X = ToUInt16(pos, false);
            pos += 2; // Store dimension x value

            zoneData_.BallAndClubZoneDimensions.Y = ToUInt16(pos, false);
            pos += 2; // Store dimension y value

            // Skipping to the points structure of machine zone.
            for (count = 0; count < 5; count++)
            {
                HitZoneData.PixelPoint point;

                point.X = ToUInt16(pos, false);
                pos += 2; // Store x component of point

                point.Y = ToUInt16(pos, false);
                pos += 2; // Store y component of point

                zoneData_.BallAndClubZonePoints.Add(point);
            }
        }

        public HitZoneData GetZoneData()
        {
            return this.zoneData_;
        }

        /// <summary>
        /// Writes into data_ in place, so the buffer must already hold the full 60-byte payload.
        /// The caller's object is kept by reference, not copied.
        /// </summary>
        public void SetHittingZone(HitZoneData data)
        {
            this.zoneData_ = data;

            int pos = 6;

            // Skipping to the Dimensions structure.
            data_[pos] = 0; // Thresh_valid Flag. 0 = Invalid.
            // The ball-only zone flag is always written as 0 and the machine zone flag as 1,
            // whatever the data holds.
            pos += 1;

            data_[pos] = 0x04; // Offset value defined in firmware
            pos += 1;

            SetField(0, pos);
            pos += 2; // Left offset, not used

            SetField(0, pos);
            pos += 2; // Top offset, not used

            SetField(data.BallOnlyZoneDimensions.X, pos);
            pos += 2; // Dimension x value

            SetField(data.BallOnlyZoneDimensions.Y, pos);
            pos += 2; // Dimension y value

            // Always writes exactly five points. Missing points become (0,0) and points past the
            // fifth are dropped, so the zone stays 30 bytes.
            for (int i = 0; i < 5; i++)
            {
                SetField(i >= data.BallOnlyZonePoints.Count ? (ushort)0 : data.BallOnlyZonePoints[i].X, pos);
                pos += 2; // x component of point

                SetField(i >= data.BallOnlyZonePoints.Count ? (ushort)0 : data.BallOnlyZonePoints[i].Y, pos);
                pos += 2; // y component of point
            }

            // Skipping to the machine zone
            data_[pos] = 1; // machine_zone_valid Flag. 1 = Valid.
            pos += 1;

            data_[pos] = 0x05; // offset value defined in firmware
            pos += 1;

            SetField(0, pos);
            pos += 2; // Left offset, not used

            SetField(0, pos);
            pos += 2; // Top offset, not used

            SetField(data.BallAndClubZoneDimensions.X, pos);
            pos += 2; // Dimension x value

            SetField(data.BallAndClubZoneDimensions.Y, pos);
            pos += 2; // Dimension y value


            // Skipping to the points structure of machine zone.
            for (int i = 0; i < 5; i++)
            {
                SetField(i >= data.BallAndClubZonePoints.Count ? (ushort)0 : data.BallAndClubZonePoints[i].X, pos);
                pos += 2; // x component of point

                SetField(i >= data.BallAndClubZonePoints.Count ? (ushort)0 : data.BallAndClubZonePoints[i].Y, pos);
                pos += 2; // y component of point
            }
        }
    }
}

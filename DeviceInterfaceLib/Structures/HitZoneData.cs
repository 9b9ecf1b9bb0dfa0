/*
 * Two zones in pixel coordinates, each given as a dimensions point and a list of points. Every
 * point is an unsigned 16-bit X/Y pair.
 */
using System.Collections.Generic;

namespace DeviceInterfaceLib.Structures
{
	public class HitZoneData
	{
		public PixelPoint BallOnlyZoneDimensions;
		public List<PixelPoint> BallOnlyZonePoints;

		public PixelPoint BallAndClubZoneDimensions;
		public List<PixelPoint> BallAndClubZonePoints;

		public struct PixelPoint
		{
			public ushort X;
			public ushort Y;
		}
	}
}

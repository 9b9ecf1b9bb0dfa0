/*
 * Measurements of a ball where it meets the screen, used for both launches and putts, with a
 * ToString for display.
 */
using System;

namespace DeviceInterfaceLib.Structures
{
	public class ImpactData
	{
		public double TimeToImpactMs;  // Putt data: first OB packet

		public bool ImpactScreenAboveGround = true;
		public double XPosOnScreen;
		public double YPosOnScreen;
		public double ZPosOnScreen;

		/// <summary>
		/// Each instance allocates its own three-element position array.
		/// </summary>
		public double[] ImpactPositionWorld_m = new double[3];

		public double AzimuthDegreesAtScreen;
		public double ElevationDegreesAtScreen;

		public double SpeedMetersPerSecondAtScreen;     // Ball speed value for both ball launch and putt

		public double BackSpinRpm;
		public double SideSpinRpm;
		public float RifleAxisDeg;
		public double TotalSpinRpm;

		public int ShotID;              // Incrementing count of shots this session

		public double TimeFromContactToScreenMs;        // Only available on BallLaunch

		public override String ToString()
		{
			// Speed is stored in m/s and multiplied by 2.23694 for MPH, so 40 m/s prints as 89.48
			// MPH. X and Y print as fractions of 1 and Z in metres. Spin values and the world
			// position are left out of the text.
			return "Club to Screen Time: " + Math.Round(TimeFromContactToScreenMs, 2) + " ms" +
				   "\nImpact Delay: " + Math.Round(TimeToImpactMs, 2) + " ms" +
				   "\nShot Number: " + ShotID + "\nScreen Impacted: " + ImpactScreenAboveGround +
				   "\nBall Speed: " + Math.Round(SpeedMetersPerSecondAtScreen * 2.23694, 2) + " MPH" +
				   "\nLaunch Angle: " + Math.Round(ElevationDegreesAtScreen, 2) + " Deg" +
				   "\nAzimuth Angle: " + Math.Round(AzimuthDegreesAtScreen, 2) + " Deg" +
				   "\nXPosOnScreen: " + Math.Round(XPosOnScreen, 2) + " / 1" +
				   "\nYPosOnScreen: " + Math.Round(YPosOnScreen, 2) + " / 1" +
				   "\nZPosOnScreen: " + Math.Round(ZPosOnScreen, 2) + " m";
		}
	}
}

/*
 * Public-field record of one shot's club measurements, with a multi-line ToString for display.
 */
using System;

namespace DeviceInterfaceLib.Structures
{
	public class ClubData
	{
		public uint TimeSinceContactMS; 
		public uint ShotNumber; 
		public float ClubSpeedMPH; 
		public float ClubSpeedAtImpactMPH; 
		public float VerticalPathDeg; 
		public float HorizontalPathDeg; 
		public float FaceAngleDeg;
		public float LieDeg; 
		public float LoftDeg;
		/// <summary>
		/// The impact location on the club face is split into horizontal and vertical values.
		/// </summary>
		public float HorizontalImpact_mm; 
		public float VerticalImpact_mm;
		public float FAxisDeg; 
		public float EffectiveLoftDeg; 
		public float ClosingRateDegSec;

		
		/// <summary>
		/// Convert this class to an output string
		/// </summary>
		/// <returns></returns>
		public override String ToString()
		{
			// Floats print with default formatting and no rounding. Each unit label except the
			// last is followed by a space before the newline.
			return "Time since contact: " + this.TimeSinceContactMS +
				   "\nShot Number: " + this.ShotNumber +
				   "\nClub Speed: " + this.ClubSpeedMPH + " MPH " + 
				   "\nClub Speed At Impact: " + this.ClubSpeedAtImpactMPH + " MPH " +
				   "\nVertical Path: " + this.VerticalPathDeg + " Deg " +
				   "\nHorizontal Path: " + this.HorizontalPathDeg + " Deg " +
				   "\nFace Angle: " + this.FaceAngleDeg + " Deg " +
				   "\nLie: " + this.LieDeg + " Deg " +
				   "\nLoft: " + this.LoftDeg + " Deg " +
				   "\nHorizontal Impact: " + this.HorizontalImpact_mm + " mm " +
				   "\nVertical Impact: " + this.VerticalImpact_mm + " mm " +
				   "\nF-Axis: " + this.FAxisDeg + " Deg " +
				   "\nEffective Loft: " + this.EffectiveLoftDeg + " Deg " +
				   "\nClosing Rage: " + this.ClosingRateDegSec + " Deg/sec";
		}
	}
}

/*
 * Serializable record of one ball launch measurement, with a ToString for printing to the console.
 */
using System;

namespace DeviceInterfaceLib.Structures
{
	[Serializable]
	public class BallLaunch
	{
		public BallLaunch()
		{
			// The chained assignment sets zero right to left. The uint results convert implicitly
			// to the float properties.
			BallSpeedMPH =
			LaunchAngleDeg =
			AzimuthDeg =
			BackSpinRPM =
			SideSpinRPM =
			RifleAxisDeg =
			WorldStartXmm =
			WorldStartYmm =
			WorldStartZmm =
			TimeSinceContact_ms =
			ShotNumber =
			LaunchFlags = 0;
		}

		public uint TimeSinceContact_ms { get; set; }
		public uint ShotNumber { get; set; }
		public float BallSpeedMPH { get; set; }
		public float LaunchAngleDeg { get; set; }
		public float AzimuthDeg { get; set; }
		public float BackSpinRPM { get; set; }
		public float SideSpinRPM { get; set; }
		public float RifleAxisDeg { get; set; }
		public uint LaunchFlags { get; set; }
		public float WorldStartXmm { get; set; }
		public float WorldStartYmm { get; set; }
		public float WorldStartZmm { get; set; }

		/// <summary>
		/// Returns string to print to console
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Float values are rounded to two decimals, so a speed of 152.3456 prints as 152.35.
			// The integer fields print unrounded.
			return "Time since contact: " + this.TimeSinceContact_ms +
				   "\nShot Number: " + this.ShotNumber +
				   "\nBall Speed: " + Math.Round(this.BallSpeedMPH, 2) + " MPH" +
				   "\nLaunch Angle: " + Math.Round(this.LaunchAngleDeg, 2) + " Deg" +
				   "\nAzimuth Angle: " + Math.Round(this.AzimuthDeg, 2) + " Deg" +
				   "\nBackspin: " + Math.Round(this.BackSpinRPM, 2) + " rpm" +
				   "\nSidespin: " + Math.Round(this.SideSpinRPM, 2) + " rpm"
				   + "\nLaunchFlags: " + this.LaunchFlags + " rpm"
				   + "\nWorldStartXmm: " + Math.Round(this.WorldStartXmm, 2) + " mm"
				   + "\nWorldStartYmm: " + Math.Round(this.WorldStartYmm, 2) + " mm"
				   + "\nWorldStartZmm: " + Math.Round(this.WorldStartZmm, 2) + " mm";
		}
	}
}

/*
 * Data records for a putt: the ball's launch at contact, its computed roll, and the putter's
 * down-swing; they only hold values and have no behaviour.
 */
namespace DeviceInterfaceLib.Structures
{
	public class PuttBallLaunch
	{
		public uint TimeSinceContact_ms { get; set; }
		public uint ShotNumber { get; set; }
		public float BallSpeedMPH { get; set; }
		public float LaunchAngleDeg { get; set; }
		public float AzimuthDeg { get; set; }
		public float WorldStartXmm { get; set; }
		public float WorldStartYmm { get; set; }
		public float WorldStartZmm { get; set; }
	}

	public class PuttBallData
	{
		/// <summary>
		/// Repeats the first fields of PuttBallLaunch (time, shot number, speed, launch angle) and
		/// adds spin, carry, skid, roll and distance figures.
		/// </summary>
		public uint TimeSinceContact_ms { get; set; }
		public uint ShotNumber { get; set; }
		public float BallSpeedMPH { get; set; }
		public float LaunchAngleDeg { get; set; }
		public float LaunchSpinTotalRPM { get; set; }
		public float LaunchSpinAxisDeg { get; set; }
		public float CarryDistance_mm { get; set; }
		public float IdealBallSpinRPM { get; set; }
		public float SkidDistance_mm { get; set; }
		public float FullRollSpinRPM { get; set; }
		public float TotalEstimatedDistance_mm { get; set; }
		public float AzimuthDeflectionDeg { get; set; }
		public float DecelerationAfterRoll_mpss { get; set; }
		public float StimpFt { get; set; }
		public float TimeToFullRollSec { get; set; }
	}

	public class PuttDownSwingData
	{
		/// <summary>
		/// Byte-backed with a single member, so Algorithm is Default unless a cast value is stored.
		/// </summary>
		public enum AlgorithmType : byte { Default }

		public uint TimeSinceContactMS { get; set; }
		public uint ShotNumber { get; set; }
		public float ClubSpeedMPH { get; set; }
		public float VerticalPathDeg { get; set; }
		public float HorizontalPathDeg { get; set; }
		public float FaceAngleDeg { get; set; }
		public float LieDeg { get; set; }
		public float LoftDeg { get; set; }
		public float HorizontalImpact_mm { get; set; }
		public float VerticalImpact_mm { get; set; }
		public float ClosingRateDegSec { get; set; }
		public AlgorithmType Algorithm { get; set; }
	}
}

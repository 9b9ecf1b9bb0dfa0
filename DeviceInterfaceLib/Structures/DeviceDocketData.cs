/*
 * Boolean feature flags for modes, trials, ball types and offline permission, plus an offline day
 * count. isValid is excluded from JSON, so only the flags and count serialize.
 */
using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
	public class DeviceDocketData
	{
		[JsonIgnore]
		public bool isValid { get; set; }
		public bool locked { get; set; }
		public bool clubMode { get; set; }
		public bool puttMode { get; set; }
		public bool clubTrial { get; set; }
		public bool puttTrial { get; set; }
		public bool golfBall { get; set; }
		public bool soccerBall { get; set; }
		public bool soccerBiDir { get; set; }
		public bool offlinePerm { get; set; }
		public int offlineDays { get; set; }
	}
}

/*
 * A firmware version made of four numeric parts that order and print as major.minor.release.build,
 * plus further version strings and flags that neither the comparison nor ToString uses.
 */
using System;

namespace DeviceInterfaceLib.Structures
{
	public class VersionData : IComparable<VersionData>
	{
		public VersionData()
		{
		}

		public VersionData(uint major, uint minor, uint release, uint build)
		{
			TivaMajorNumber = major;
			TivaMinorNumber = minor;
			TivaReleaseNumber = release;
			TivaBuildNumber = build;
		}

		public uint TivaMajorNumber { get; set; }
		public uint TivaMinorNumber { get; set; }
		public uint TivaReleaseNumber { get; set; }
		public uint TivaBuildNumber { get; set; }
		public string DspVersion { get; set; }
		public string RadioVersion { get; set; }
		public string FpgaVersion { get; set; }
		public bool IsDebug { get; set; }
		public bool IsLegacy { get; set; }

		public int CompareTo(VersionData other)
		{
			int result = TivaMajorNumber.CompareTo(other.TivaMajorNumber);
			if (result == 0) result = TivaMinorNumber.CompareTo(other.TivaMinorNumber);
			if (result == 0) result = TivaReleaseNumber.CompareTo(other.TivaReleaseNumber);
			if (result == 0) result = TivaBuildNumber.CompareTo(other.TivaBuildNumber);
			return result;
		}

		public override string ToString()
		{
			return TivaMajorNumber + "." + TivaMinorNumber + "." + TivaReleaseNumber + "." + TivaBuildNumber;
		}
	}
}

/*
 * Holds the status of a battery reset. ToString reports OK only for status 1 and shows every other
 * value as ERROR.
 */
using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
	public class BatteryReset
	{
		public uint status;

		[JsonIgnore]
		public bool IsDataValid { get; set; }

		public override string ToString()
		{
			string statusText = status == 1 ? "OK" : "ERROR";
			return $"Battery Status: {statusText}\n";
		}
	}
}

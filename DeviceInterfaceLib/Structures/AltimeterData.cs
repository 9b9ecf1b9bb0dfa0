using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
	public class AltimeterData
	{
		public float pressure_mbar { get; set; } = 1000.0f;
		public float temperature_c { get; set; } = 26.67f;
		public float altitude_ft { get; set; }

		/// <summary>
		/// Data is obtained from a device. If device does not contain this
		/// information, or the call to get this info from the device fails,
		/// then set this to FALSE. Otherwise set to TRUE.
		/// </summary>
		[JsonIgnore]
		public bool IsDataValid { get; set; }

		/// <summary>
		/// Unlike the other structures, this ignores IsDataValid. The defaults of 1000 mbar and
		/// 26.67 °C print when nothing was read.
		/// </summary>
		public override string ToString()
		{
			return $"Altitude: {altitude_ft} ft.\n" +
				   $"Pressure: {pressure_mbar} mbar\n" +
				   $"Temperature: {temperature_c} °C";
		}
	}
}

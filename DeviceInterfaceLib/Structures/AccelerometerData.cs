using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
	/// <summary>
	/// Structure to hold devices accelerometer data.
	/// </summary>
	public class AccelerometerData
	{
		public float pitch_deg { get; set; }
		public float roll_deg { get; set; }
		public float x_g { get; set; }
		public float y_g { get; set; }
		public float z_g { get; set; }

		/// <summary>
		/// Data is obtained from a device. If device does not contain this
		/// information, or the call to get this info from the device fails,
		/// then set this to FALSE. Otherwise set to TRUE.
		/// </summary>
		[JsonIgnore]
		public bool IsDataValid { get; set; }

		public override string ToString()
		{
			var str = "Data is invalid";
			// Only valid data is formatted. Otherwise the fixed "Data is invalid" text is
			// returned. Each value shows two decimals, so 1.234 prints as "1.23".
			if (IsDataValid)
			{
				str = "Pitch = " + pitch_deg.ToString("0.00") + " Degrees" +
					  "\nRoll = " + roll_deg.ToString("0.00") + " Degrees" +
					  "\nx = " + x_g.ToString("0.00") + "g" +
					  "\ny = " + y_g.ToString("0.00") + "g" +
					  "\nz = " + z_g.ToString("0.00") + "g";
			}

			return str;
		}
	}
}

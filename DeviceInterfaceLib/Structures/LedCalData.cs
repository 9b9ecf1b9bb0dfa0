using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
    public class LedCalData
	{
		public LedCalData()
        {

        }
		/// <summary>
		/// Copies only these three base fields. LedCalDataHawk uses it to wrap an existing result.
		/// </summary>
		public LedCalData(LedCalData data)
        {
			response_code = data.response_code;
			IsDataValid = data.IsDataValid;
			is_quad_asleep = data.is_quad_asleep;
		}
		/// <summary>
		/// Indicates if the LED calibration passed or not.
		/// </summary>
		[JsonIgnore]
		public Constants.ResponseCode response_code { get; set; } = Constants.ResponseCode.ERROR;

		/// <summary>
		/// Data is obtained from a device. If device does not contain this
		/// information, or the call to get this info from the device fails,
		/// then set this to FALSE.
		/// </summary>
		[JsonIgnore]
		public bool IsDataValid { get; set; }
		[JsonPropertyName("isQuadAsleep")]
		public bool is_quad_asleep { get; set; }

		public override string ToString()
		{
			string str = null;
			// IsDataValid is checked first, so the asleep message appears only for invalid data.
			// response_code defaults to ERROR and never comes from JSON.
			if (IsDataValid)
			{
				str = "Response: " + response_code.ToString() + 
					"\n";
			}
			else if (is_quad_asleep)
            {
				str = "Quad asleep, LED Cal Data not available";
            }
			else
			{
				str = "Error! Data is not valid";
			}

			return str;
		}
	}
}

using System;
using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
	/// <summary>
	/// Battery readings plus raw copies of charger and gauge registers. ToString prints each
	/// register group only when that group's validity flag is set.
	/// </summary>
	public class BatteryInfo
	{
		public float v_in = 0.0f;               // voltage of the input
		public float v_bat_avg = 0.0f;          // filtered battery pack voltage - PIC only
		public float v_sys = 0.0f;              // voltage feeding the handle
		public float die_temp_c = 0.0f;         // Battery Die Temp (DEGC) - PIC only
		public float batt_temp_c_avg = 0.0f;    // Averaged Battery temp (DEGC) - PIC only
		public byte charge_pct = 0x00;          // Full Charge Scale
		public bool is_charging = false;        // Battery is charging - PIC only
		public bool is_characterized = false;   // The gauge has learned the real battery curve - PIC only
		public byte health_ratio = 0x00;        // Present Capacity / Designed Capacity (Its for bms to decide to tigger characterization or not)  - PIC only
		public float life_estimage_avg = 0.0f;  // Easy Kit Voltage Based Life Estimate - PIC only
		public float consumption_amps_avg = 0.0f; // Average current in/out of battery. Positive value is current flowing into the battery
		public bool areRegistersValid = false;  // Determines if registers are valid

		/// <summary>
		/// Excluded from JSON in both directions. A deserialized instance keeps the 60 zeros from
		/// this initializer.
		/// </summary>
		[JsonIgnore]
		public ushort[] charge_db = new ushort[60];         // the 60 appply parameters

		public ushort charger_state = 0;        // Read from the LTC reg at address - 0x11
		public ushort system_status = 0;        // Read from the LTC reg at address - 0x0C


		/// <summary>
		/// Bool that determines wether registers come back invalid
		/// </summary>
		public bool areRegistersValid2 = false;      

		public ushort Q_COUNT = 0;                  // B02 - 0x2502 (bq34z120)
		public ushort QCOUNT_PRESCALE_FACTOR = 0;   // B02 - 0x2509 (bq34z120)
		public ushort CHARGE_STATUS = 0;            // LTC - 0x12
		public ushort CONFIG_BITS = 0;              // LTC - 0x14
		public ushort IIN_LIMIT = 0;                // LTC - 0x16
		public ushort VIN_UVCL = 0;                 // LTC - 0x18
		public ushort ARM_SHIP_MODE = 0;            // LTC - 0x1B
		public ushort ICHARGE_TARGET = 0;           // LTC - 0x1D
		public ushort VCHARGE = 0;                  // LTC - 0x1F
		public ushort MAX_CHARGE_TIME = 0;          // LTC - 0x21
		public ushort CHARGER_CONFIG_BITS = 0;      // LTC - 0x25
		public ushort BSR = 0;                      // LTC - 0x26
		public ushort CHEM_CELLS = 0;               // LTC - 0x27
		public ushort ICHARGE_BSR = 0;              // LTC - 0x29
		public ushort TELEMETRY_VALID = 0;          // LTC - 0x2F

		/// <summary>
		/// Data is obtained from a device. If device does not contain this
		/// information, or the call to get this info from the device fails,
		/// then set this to FALSE. Otherwise set to TRUE.
		/// </summary>
		[JsonIgnore]
		public bool IsDataValid { get; set; }

		public override string ToString()
		{
			// This header block always prints, whatever IsDataValid or the register flags say.
			string str = $"V_IN:{v_in}" +
						 $"\nV_BAT_AVG:{v_bat_avg}" +
						 $"\nV_SYS:{v_sys}" +
						 $"\nDIE_TEMP_C:{die_temp_c}" +
						 $"\nBATT_TEMP_C_AVG:{batt_temp_c_avg}" +
						 $"\nCHARGE_PCT:{charge_pct}" +
						 $"\nIS_CHARGING:{is_charging}" +
						 $"\nIS_CHARACTERIZED:{is_characterized}" +
						 $"\nHEALTH_RATIO:{health_ratio}" +
						 $"\nLIFE_ESTIMAGE_AVG:{life_estimage_avg}" +
						 $"\nCONSUMPTION_AMPS_AVG:{consumption_amps_avg}\n";
			{ // Convert array of shorts to readable strings.
				// The 60 entries are interleaved in fours, so index i goes to row i % 4. Indices
				// 0, 4, 8, ... fill the QFull row and 1, 5, 9, ... the QEmpty(0.1C) row, giving 15
				// values per row.
				string[] temp_arr_string = { "QFull       ", "QEmpty(0.1C)", "QEmpty(0.5C)", "QEmpty(0.9C)" };
				for (int i = 0; i < charge_db.Length; i++)
				{
					temp_arr_string[i % 4] += " " + Convert.ToString(charge_db[i]) + " ";
				}
				foreach (var i in temp_arr_string)
				{
					str += "\n" + i;
				}
			}
			// The two flags are independent. Either register group can print without the other.
			if (areRegistersValid)
			{
				str +=
						$"\nCHARGER_STATE:              0x{charger_state:X}\n" +
						$"SYSTEM_STATUS:              0x{system_status:X}\n"
						;
			}
			if (areRegistersValid2)
			{
				// Q_COUNT and the prescale factor print in decimal and the rest in hex. BSR is the
				// only scaled value, computed as raw × 0.012 / 500, so 1000 prints as 0.024 Ohm.
				str +=
						$"Q_COUNT:                    {Q_COUNT}\n" +
						$"QCOUNT_PRESCALE_FACTOR:     {QCOUNT_PRESCALE_FACTOR}\n" +
						$"CHARGE_STATUS:              0x{CHARGE_STATUS:X}\n" +
						$"CONFIG_BITS:                0x{CONFIG_BITS:X}\n" +
						$"IIN_LIMIT:                  0x{IIN_LIMIT:X}\n" +
						$"VIN_UVCL:                   0x{VIN_UVCL:X}\n" +
						$"ARM_SHIP_MODE:              0x{ARM_SHIP_MODE:X}\n" +
						$"ICHARGE_TARGET:             0x{ICHARGE_TARGET:X}\n" +
						$"VCHARGE:                    0x{VCHARGE:X}\n" +
						$"MAX_CHARGE_TIME:            0x{MAX_CHARGE_TIME:X}\n" +
						$"CHARGER_CONFIG_BITS:        0x{CHARGER_CONFIG_BITS:X}\n" +
						$"BSR:                        {(BSR * .012) / 500} Ohm\n" +
						$"CHEM_CELLS:                 0x{CHEM_CELLS:X}\n" +
						$"ICHARGE_BSR:                0x{ICHARGE_BSR:X}\n" +
						$"TELEMETRY_VALID:            0x{TELEMETRY_VALID:X}\n"
						;
			}

			return str;
		}
	}
}

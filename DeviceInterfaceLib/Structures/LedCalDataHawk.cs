/*
 * Extends LED calibration results with four rails. Each rail holds a target current, set and
 * measured voltages, and currents for three rows of columns. When the data is valid, ToString
 * appends a table for each rail after the base response line. Otherwise it falls back to the base
 * message.
 */
using System.Text;
using System.Collections.Generic;

namespace DeviceInterfaceLib.Structures
{
	public class LedCalDataHawk : LedCalData
	{
		public LedRailDataHawk LeftLowRail { get; set; } = new LedRailDataHawk(name: "Left Low Rail");
		public LedRailDataHawk LeftHighRail { get; set; } = new LedRailDataHawk(name: "Left High Rail");
		public LedRailDataHawk RightLowRail { get; set; } = new LedRailDataHawk(name: "Right Low Rail");
		public LedRailDataHawk RightHighRail { get; set; } = new LedRailDataHawk(name: "Right High Rail");
		
		public LedCalDataHawk()
		{

        }
		/// <summary>
		/// Copies only the base fields, so the four rails keep their freshly created zeroed values.
		/// </summary>
		public LedCalDataHawk(LedCalData led_data): base(led_data)
        {

        }
		public override string ToString()
		{
			if (IsDataValid)
			{
				StringBuilder str = new StringBuilder();

				// The base text ends with a newline when the data is valid, so the rail table
				// starts on its own line.
				str.Append(base.ToString());
				List<LedRailDataHawk> rail_data = new List<LedRailDataHawk>();
				rail_data.Add(LeftLowRail);
				rail_data.Add(LeftHighRail);
				rail_data.Add(RightLowRail);
				rail_data.Add(RightHighRail);

				foreach(var rail in rail_data)
                {
					str.AppendLine(string.Format("{0} Calibration @ {1:n2}A", rail.Name, rail.TargetCur));
					str.AppendLine(string.Format("{0} Set: {1:n2}V, Rail Measured: {2:n2}V", rail.Name, rail.SetVolt, rail.MeasVolt));
					str.AppendLine(rail.Name + " Column Currents:");
					str.Append("          ");
					// The number of column headers follows InboardCur. The Area and Outboard rows
					// line up only when all three arrays have that same length.
					for (int i = 0; i < rail.InboardCur.Length; i++)
					{
						str.Append(string.Format(" Col {0}", i));
					}
					str.Append("\nInboard:  ");
					foreach (var i in rail.InboardCur)
					{
						PrintFormattedFloat(ref str, i);
					}
					str.Append("\nArea:     ");
					foreach (var i in rail.AreaCur)
					{
						PrintFormattedFloat(ref str, i);
					}
					str.Append("\nOutboard: ");
					foreach (var i in rail.OutboardCur)
					{
						PrintFormattedFloat(ref str, i);
					}
					str.Append("\n");
				}

				return str.ToString();
			}
			else
			{
				return base.ToString();
			}
		}
		/// <summary>
		/// Clamps the value to the range -9.99 to 9.99 and right-aligns it in six characters,
		/// matching the six-character " Col n" header. For example, 12.5 prints as "  9.99" and
		/// -0.5 prints as " -0.50".
		/// </summary>
		private void PrintFormattedFloat(ref StringBuilder writer, float f)
		{
			var tempFloat = (f >= 10.0f) ? 9.99f : f;
			tempFloat = (f <= -10.0f) ? -9.99f : tempFloat;
			writer.Append(string.Format("{0,6:0.00}", tempFloat));
		}
	}

	public class LedRailDataHawk
    {
		public readonly string Name;
		public LedRailDataHawk(string name)
		{
			Name = name;
		}
		/// <summary>
		/// Each current array gets ten entries, which gives single-digit headers Col 0 to Col 9.
		/// </summary>
		const int LED_COLUMNS = 10;
		public float TargetCur { get; set; } = 0.0f;
		public float SetVolt { get; set; } = 0.0f;
		public float MeasVolt { get; set; } = 0.0f;
		public float[] InboardCur { get; set; } = new float[LED_COLUMNS];
		public float[] AreaCur { get; set; } = new float[LED_COLUMNS];
		public float[] OutboardCur { get; set; } = new float[LED_COLUMNS];
	}
}

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
	/// <summary>
	/// Error Records contains unique error codes and how many times they've been asserted.
	/// </summary>
	public struct ErrorRecord
	{
		public string code { get; set; }
		/// <summary>
		/// A byte, so the count is limited to 0 through 255.
		/// </summary>
		public byte numTimes { get; set; }
	}

	public class ErrorCodesData
	{
		const int MAX_ERROR_RECORDS = 16;
		public bool asserted { get; set; }
		public string assertionCode { get; set; }
		/// <summary>
		/// The capacity of 16 only pre-sizes the list. It does not cap how many records can be
		/// added.
		/// </summary>
		public IList<ErrorRecord> errorCodes { get; set; } = new List<ErrorRecord>(MAX_ERROR_RECORDS);

		[JsonIgnore]
		public bool IsValid { get; internal set; }
		/// <summary>
		/// Output is the assertion state followed by ", code:count" per record, for example "Not
		/// Asserted, E12:3".
		/// </summary>
		public override string ToString()
		{
			var errCode = "";

			// Asserted data
			if (asserted)
			{
				errCode = "Asserted(" + assertionCode + ")";
			}
			else
			{
				errCode = "Not Asserted";
			}

			// Write All Error Records
			for (int i = 0; i < errorCodes.Count; i++)
			{
				var code = errorCodes[i].code + ":" + errorCodes[i].numTimes;
				errCode += ", " + code;
			}

			return errCode;
		}
	}
}

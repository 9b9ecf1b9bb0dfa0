/*
 * Plain data classes for the results of device queries. Most carry a validity flag, and their
 * ToString gives a readable summary, or "Data is invalid" when the flag is false. The snake_case
 * properties match their JSON names, and JsonIgnore keeps the validity flags of LogFileData and
 * UsageData out of JSON.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Structures
{
	public class LogFileData
	{
		/// <summary>
		/// Starts as ERROR, so an object that is never filled in reports failure; SaveShotData does
		/// the same.
		/// </summary>
		public ResponseCode status { get; set; } = ResponseCode.ERROR;
		public string file_name { get; set; }
		public byte[] log_file { get; set; }
		[JsonIgnore]
		public bool is_valid { get; set; }
	}

	public class SaveShotData
	{
		public ResponseCode status { get; set; } = ResponseCode.ERROR;
		public byte[] data { get; set; }
		public string fileExt { get; set; }
	}

	public class WifiStatusData
	{
		public bool is_valid { get; set; }
		public byte rf_channel { get; set; }
		public string ip_address { get; set; }

		public override string ToString()
		{
			return is_valid ? $"Channel: {rf_channel}, IP: {ip_address}" : "Data is invalid";
		}
	}

	public class UsageData
	{
		public uint free_flash_mem { get; set; }
		public uint total_shots { get; set; }
		public uint shots_this_seesion { get; set; }
		public uint session_number { get; set; }
		[JsonIgnore]
		public bool IsValid { get; set; }

		public override string ToString()
		{
			return IsValid ? $"Free flash: {free_flash_mem}\nTotal shots: {total_shots}\nShots this session: {shots_this_seesion}\nSession: {session_number}" : "Data is invalid";
		}
	}

	public class OpenConnectionsData
	{
		/// <summary>
		/// Each entry is a port with the connections free on it and the maximum it allows.
		/// </summary>
		public List<(ushort Port, byte Available, byte Max)> Ports { get; } = new List<(ushort, byte, byte)>();
		public bool IsValid { get; set; }

		public void AddPort(ushort port, byte available, byte max)
		{
			Ports.Add((port, available, max));
		}

		public override string ToString()
		{
			// A valid object with no ports gives an empty string. Otherwise each port adds one
			// line ending in a newline, so the text ends with one.
			if (!IsValid) return "Data is invalid";
			var str = "";
			foreach (var p in Ports)
			{
				str += $"Port {p.Port}: {p.Available} of {p.Max} connections available\n";
			}
			return str;
		}
	}

	public class TrackerStatusData
	{
		public TrackerStateType TIVA_tracker_state { get; set; }
		public ResponseCode DSP_status_result { get; set; }
		public eTrackSTATE DSP_tracker_state { get; set; }
		public int DSP_error_code { get; set; }
		public bool DSP_alive { get; set; }
		public bool tracker_started { get; set; }
		public bool IsValid { get; set; }

		public override string ToString()
		{
			return IsValid ? $"Tracker: {TIVA_tracker_state}, DSP: {DSP_status_result} {DSP_tracker_state} error {DSP_error_code}, alive {DSP_alive}, started {tracker_started}" : "Data is invalid";
		}
	}

	public class TrackingStatus
	{
		/// <summary>
		/// NotSupported until a query sets the current mode; the lists start empty, not null.
		/// </summary>
		public TrackingMode CurrentTrackingMode { get; set; } = TrackingMode.NotSupported;
		public List<TrackingMode> EnabledTrackingModes { get; set; } = new List<TrackingMode>();
		public List<TrackingMode> SupportedTrackingModes { get; set; } = new List<TrackingMode>();
		public List<TrialStatus> TrialStatuses { get; set; } = new List<TrialStatus>();

		public override string ToString()
		{
			// The trial statuses are not part of the summary.
			return $"Current: {CurrentTrackingMode}\nEnabled: {string.Join(", ", EnabledTrackingModes)}\nSupported: {string.Join(", ", SupportedTrackingModes)}";
		}
	}

	public class TrialStatus
	{
		public TrialStatus(TrackingMode mode, int size)
		{
			Mode = mode;
			Size = size;
		}

		public TrackingMode Mode { get; set; }
		public int Size { get; set; }
	}

	public class ResetData
	{
		public uint Result { get; set; }
	}

	public class PingData
	{
		public int TotalMsgs { get; set; }
		public int SentMsgs { get; set; }
		public int FailedMsgs { get; set; }
		public ResponseCode ResponseCode { get; set; }

		public override string ToString()
		{
			// OK with 8 sent of 10 and 2 failed prints "OK: sent 8 of 10, failed 2".
			return $"{ResponseCode}: sent {SentMsgs} of {TotalMsgs}, failed {FailedMsgs}";
		}
	}

	public class SpinData
	{
	}

	public class StatusData
	{
		/// <summary>
		/// Byte values count from 0 in declared order: NoBall is 0, BallInZone 1 and BallLaunched
		/// 2. StatusChangedMessage casts its status bytes straight to these enums.
		/// </summary>
		public enum BallStatus : byte { NoBall, BallInZone, BallLaunched }
		public enum ShotDirection : byte { RightHanded, LeftHanded }
		public enum ClubMode : byte { BallOnly, BallAndClub }
		public enum PuttMode : byte { Disabled, Enabled }

		public BallStatus Status { get; set; }
		public ShotDirection Handedness { get; set; }
		public ClubMode BallAndClubMode { get; set; }
		public PuttMode PuttingMode { get; set; }
		/// <summary>
		/// Starts empty, not null, so ToString can read Count even when no points were set.
		/// </summary>
		public List<HitZoneData.PixelPoint> BallsInHittingZone { get; set; } = new List<HitZoneData.PixelPoint>();

		public override string ToString()
		{
			return $"{Status}, {Handedness}, {BallAndClubMode}, putting {PuttingMode}, {BallsInHittingZone.Count} ball(s)";
		}
	}
}

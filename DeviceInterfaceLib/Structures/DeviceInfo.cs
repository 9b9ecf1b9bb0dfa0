/*
 * Describes a device by identity strings, firmware version and connection type, each starting from
 * a default value. The Is* helpers classify the device by exact Model string. Equals and
 * GetHashCode treat two instances as the same device when Serial, Model and ConnectionType match.
 */
using System;
using System.Collections.Generic;
using DeviceInterfaceLib.Networking;

namespace DeviceInterfaceLib.Structures
{
	public class DeviceInfo
	{
		public string Name { get; set; } = "GC-Quad";
		public string Serial { get; set; } = "Sim-123456";
		public string Model { get; set; } = "GCQ-Beta";
		public string Date { get; set; } = "01JAN0001";
		public string Hardware { get; set; } = "A";
		public string Locale { get; set; } = "World";
		public VersionData Firmware { get; set; }
		public ConnectType ConnectionType { get; set; } = ConnectType.ConnectionUndefined;
		public object Aux1 { get; set; } = new object();
		public object Aux2 { get; set; } = new object();

		/// <summary>
		/// The comparison is exact and case-sensitive, and Model must be non-null or the call
		/// throws.
		/// </summary>
		public bool IsHawkDevice()
		{
			return Model.Equals("GCH100");
		}

		public bool IsPlmDevice()
		{
			return Model.Equals("GC3100");
		}

		public bool IsGC3LinkDevice()
		{
			return Model.Equals("GC3200");
		}
		public bool IsFalconDevice()
		{
			return Model.Equals("FF100");
		}

		/// <summary>
		/// Two model strings count here, including the default Model, so a freshly constructed
		/// DeviceInfo returns true.
		/// </summary>
		public bool IsReDevice()
		{
			return Model.Equals("GCQR1") || Model.Equals("GCQ-Beta");
		}

		public bool IsQuadDevice()
		{
			return Model.Equals("GCQ100");
		}

		public bool IsQuadMAXDevice()
		{
			return Model.Equals("GCQ200");
		}

		/// <summary>
		/// Legacy means Quad, QuadMAX or Hawk. Falcon and the other models return false.
		/// </summary>
		public bool IsLegacyDevice()
        {
			return IsQuadDevice() || IsQuadMAXDevice() || IsHawkDevice();
        }

		public bool IsHawkOrFalconDevice()
        {
			return IsHawkDevice() || IsFalconDevice();
        }
		/// <summary>
		/// Only Ethernet, Wifi and WifiDirect count. Any other value, including the default
		/// ConnectionUndefined, returns false.
		/// </summary>
		public bool IsTcpConnection()
		{
			return ConnectionType == ConnectType.Ethernet
				|| ConnectionType == ConnectType.Wifi
				|| ConnectionType == ConnectType.WifiDirect;
		}

		// Equal if Serial + Model + ConnectType is the same
		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is DeviceInfo))
			{
				return false;
			}

			var deviceInfo = obj as DeviceInfo;

			// Equal of serial, model, and connection type are same
			return Serial.Equals(deviceInfo.Serial) && Model.Equals(deviceInfo.Model)
				&& ConnectionType.Equals(deviceInfo.ConnectionType);
		}

		/// <summary>
		/// This hashes the same three fields that Equals compares, so equal instances hash equal.
		/// The multiply-add wraps on overflow in the default unchecked context.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = 883418244;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Serial);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Model);
			hashCode = hashCode * -1521134295 + ConnectionType.GetHashCode();
			return hashCode;
		}
	}
}

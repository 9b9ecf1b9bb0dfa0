using System.Net;

namespace DeviceInterfaceLib.Structures
{
	/// <summary>
	/// Data received from handshake using tcp/ip link.
	/// </summary>
	public class EthernetDeviceInfoData : DeviceInfo
	{
		/// <summary>
		/// This field is not part of the Equals or GetHashCode inherited from DeviceInfo.
		/// </summary>
		public IPAddress deviceIp;
	}
}

/*
 * Settings for a camera capture: which camera, exposure time and delay, window, strobe, sensor
 * flags and gain. Window and Strobe are created up front, so a new instance has both set.
 */
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Structures
{
	public class CameraParameters
	{
		public CameraID CameraID { get; set; }
		public Exposure Exposure { get; set; }
		public PictureWindow Window { get; set; } = new PictureWindow();
		public PictureStrobe Strobe { get; set; } = new PictureStrobe();
		public bool FullFrame { get; set; }
		public bool BlackSubtract { get; set; }
		public bool SubSample { get; set; }
		public byte ModulatedPairs { get; set; }
		public int Gain { get; set; }
	}
	
	public class Exposure
	{
		public int Time { get; set; }
		public int Delay { get; set; }
	}
}

/*
 * Hawk-variant camera settings, with exposure and delay as flat ints and a typed analog gain.
 */
using System.Text.Json.Serialization;
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Structures
{
	public class CameraParametersHawk
	{
		public CameraID CameraID { get; set; }
		public int Exposure { get; set; }
		public int ExposureDelay { get; set; }
		public bool FullFrame { get; set; }
		public bool Decimate { get; set; }
		public bool BlackSubtract { get; set; }
		public bool SubSample { get; set; }
		public byte ModulatedPairs { get; set; }
		public PictureStrobeHawk Strobe { get; set; } = new PictureStrobeHawk();
		public GchSensorAnalogGain Gain { get; set; }
		public PictureWindow Window { get; set; } = new PictureWindow();
		/// <summary>
		/// TrueSize is computed, so it is kept out of JSON. It is the Window size halved when
		/// Decimate or SubSample is set: 640x480 becomes 320x240. The shift floors odd sizes, so
		/// 641 becomes 320.
		/// </summary>
		[JsonIgnore]
		public System.Drawing.Size TrueSize
        {
			get
            {
				var tempSize = new System.Drawing.Size(Window.Width, Window.Height);
				if(Decimate || SubSample)
                {
					tempSize.Width >>= 1; // Divide by 2
					tempSize.Height >>= 1; // Divide by 2
                }
				return tempSize;
            }
        }
	}
}

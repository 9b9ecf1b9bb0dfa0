/*
 * Plain data for camera pictures, picture parameters and quad LED calibration, with one behaviour:
 * PictureData can rewrite its raw 8-bit grey pixels as a complete BMP file in place.
 * TakePictureParametersHawk loads its default camera settings from a JSON file in the
 * application's base folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;

namespace DeviceInterfaceLib.Structures
{
	public class PictureData
	{
		public enum PicStatus : uint
		{
			ERR_DEFAULT = 0,
			GET_PICTURE_OK = 1
		}

		public PicStatus status { get; set; } = PicStatus.ERR_DEFAULT;
		public byte[] data { get; set; } = new byte[0];
		public string fileName { get; set; }
		public int sensorIndex { get; set; }
		public int width { get; set; }
		public int height { get; set; }

		/// <summary>
		/// Turns the raw 8-bit grey pixels in data into a BMP file.
		/// </summary>
		public void PictureDataTransformBmp()
		{
			// The 14-byte file header, the 40-byte info header and a 256-entry palette of 4 bytes
			// each come to 1078 bytes before the pixels.
			const int headerSize = 14 + 40 + 256 * 4;
			// BMP rows are padded to a multiple of 4 bytes, e.g. width 10 gives stride 12.
			int stride = (width + 3) & ~3;
			// When the sizes are not positive or data is too short, data, fileName and status are
			// all left as they were.
			if (width <= 0 || height <= 0 || data.Length < width * height)
			{
				return;
			}
			var bmp = new BinaryWriter(new MemoryStream());
			bmp.Write((ushort)0x4D42);
			// The file size field, e.g. 10x2 pixels gives 1078 + 12 * 2 = 1102.
			bmp.Write(headerSize + stride * height);
			bmp.Write(0);
			bmp.Write(headerSize);
			bmp.Write(40);
			bmp.Write(width);
			// A positive height marks the rows as stored bottom-up, which is why the loop below
			// writes the last row first.
			bmp.Write(height);
			bmp.Write((ushort)1);
			bmp.Write((ushort)8);
			// Compression 0 (none), then image size, 2835 pixels per metre on each axis, 256
			// palette colours used and 0 important ones.
			bmp.Write(0);
			bmp.Write(stride * height);
			bmp.Write(2835);
			bmp.Write(2835);
			bmp.Write(256);
			bmp.Write(0);
			for (int i = 0; i < 256; i++)
			{
				// Entry i holds i in blue, green and red, giving a grey ramp from black to white.
				bmp.Write(i | i << 8 | i << 16);
			}
			for (int row = height - 1; row >= 0; row--)
			{
				bmp.Write(data, row * width, width);
				// Pads each row with stride - width zero bytes.
				bmp.Write(new byte[stride - width]);
			}
			data = ((MemoryStream)bmp.BaseStream).ToArray();
			// A null fileName becomes picture.BMP; any other extension is replaced by .BMP.
			fileName = Path.ChangeExtension(fileName ?? "picture", ".BMP");
		}
	}

	public class PictureWindow
	{
		public Point TopLeft { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}

	public class PictureStrobe
	{
	}

	public class PictureStrobeHawk
	{
		public int Delay { get; set; }
		public int Time { get; set; }
		public GchStrobeType LowRail { get; set; }
		public GchStrobeType HighRail { get; set; }
	}

	public class TakePictureParameters
	{
		public List<CameraParameters> CamParams { get; set; } = new List<CameraParameters>();
	}

	public class TakePictureParametersHawk
	{
		public const string DefaultParamsFile = "DefaultPictureParameters.json";

		public List<CameraParametersHawk> CamParams { get; set; } = new List<CameraParametersHawk>();

		public static TakePictureParametersHawk GetDefaultPicParamsFromFile()
		{
			string path = Path.Combine(AppContext.BaseDirectory, DefaultParamsFile);
			// The file is reread on each call, and File.ReadAllText throws when it is missing.
			return JsonSerializer.Deserialize<TakePictureParametersHawk>(File.ReadAllText(path));
		}
	}

	public class LedCalDataQuad : LedCalData
	{
		/// <summary>
		/// The base constructor takes the fields of LedCalData; the rail voltages and currents
		/// below stay 0 until set.
		/// </summary>
		public LedCalDataQuad(LedCalData data) : base(data)
		{
		}

		public float low_rail_voltage { get; set; }
		public float top_left_low_rail_current { get; set; }
		public float top_right_low_rail_current { get; set; }
		public float bottom_left_low_rail_current { get; set; }
		public float bottom_right_low_rail_current { get; set; }
		public float high_rail_voltage { get; set; }
		public float top_left_high_rail_current { get; set; }
		public float top_right_high_rail_current { get; set; }
		public float bottom_left_high_rail_current { get; set; }
		public float bottom_right_high_rail_current { get; set; }
	}
}

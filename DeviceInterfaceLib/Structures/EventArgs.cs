using System;
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Structures
{
    /// <summary>
    /// An EventArgs Type that contains a BallLaunch (went from Hitting Area to No Ball present)
    /// </summary>
    public class BallLaunchArgs : EventArgs
	{
		/// <summary>
		/// The instance is stored as given, not copied, so later changes by the sender are visible
		/// to handlers.
		/// </summary>
		public BallLaunchArgs(BallLaunch data)
		{
			Data = data;
		}

		/// <summary>
		/// The internal setter means only this library can replace Data after construction.
		/// Subscribers see it as read-only.
		/// </summary>
		public BallLaunch Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains a PuttBallLaunchArgs
    /// </summary>
    public class PuttBallLaunchArgs : EventArgs
	{
		public PuttBallLaunchArgs(PuttBallLaunch data)
		{
			Data = data;
		}

		public PuttBallLaunch Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains a ball launch packet during a putt (device sends out multiple packets with increasing accuracy during putt)
    /// </summary>
    public class PuttBallDataArgs : EventArgs
	{
		public PuttBallDataArgs(PuttBallData data)
		{
			Data = data;
		}

		public PuttBallData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains a SpinData
    /// </summary>
    public class SpinDataArgs : EventArgs
	{
		public SpinDataArgs(SpinData data)
		{
			Data = data;
		}

		public SpinData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains ClubData
    /// </summary>
    public class ClubDataArgs : EventArgs
	{
		/// <summary>
		/// Stores the reference to the ClubData instance. Handlers share the sender's object rather
		/// than a snapshot.
		/// </summary>
		public ClubDataArgs(ClubData data)
		{
			Data = data;
		}

		public ClubData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains PuttDownSwingData
    /// </summary>
    public class PuttDownSwingDataArgs : EventArgs
	{
		public PuttDownSwingDataArgs(PuttDownSwingData data)
		{
			Data = data;
		}

		public PuttDownSwingData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains StatusData
    /// </summary>
    public class StatusDataArgs : EventArgs
	{
		public StatusDataArgs(StatusData data)
		{
			Data = data;
		}

		public StatusData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains SaveShotData
    /// </summary>
	public class SavedShotArgs : EventArgs
	{
		public SavedShotArgs(SaveShotData data)
		{
			Data = data;
		}

		public SaveShotData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains ResponseCodes for Firmware Upgrades
    /// </summary>
	public class FwUpgradeArgs : EventArgs
	{
		/// <summary>
		/// The payload is exposed as Response rather than Data, unlike the other argument types
		/// here.
		/// </summary>
		public FwUpgradeArgs(ResponseCode data)
		{
			Response = data;
		}

		public ResponseCode Response { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains a LogFileData object
    /// </summary>
    public class GetLogFileArgs : EventArgs
	{
		public GetLogFileArgs(LogFileData data)
		{
			Data = data;
		}

		public LogFileData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains a PictureData object
    /// </summary>
    public class GetPictureArgs : EventArgs
	{
		public GetPictureArgs(PictureData data)
		{
			Data = data;
		}

		public PictureData Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that contains a DeviceAssertion
    /// </summary>
	public class DeviceAssertedArgs : EventArgs
	{
		public DeviceAssertedArgs(DeviceAssertion data)
		{
			Data = data;
		}

		public DeviceAssertion Data { get; internal set; }
	}

    /// <summary>
    /// An EventArgs Type that is a generic Container for retrieved data from device. Which encapsulates RequestType type, and Object data.
    /// An example use would be to receive PictureParameters from device so RequestType is of GET_PICTURE_PARAMETERS, and object is of PictureParameters.
    /// </summary>
	public class ObjectArgs : EventArgs
	{
		/// <summary>
		/// Data is untyped, so handlers must cast it according to Request. A wrong cast throws at
		/// the handler.
		/// </summary>
		public ObjectArgs(RequestType type, object data)
		{
			Request = type;
			Data = data;
		}

		public RequestType Request { get; internal set; }
		public object Data { get; internal set; }
	}
}

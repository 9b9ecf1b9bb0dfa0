/*
 * Requests a picture from one camera and unpacks the reply. The request carries the camera id as a
 * 4-byte field and is refused on USB. GetData reads a 4-byte status at offset 6 and copies all
 * remaining payload bytes into the picture's data array.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetPictureMessage : Message
    {
        public GetPictureMessage(CameraID sensor_idx) : this(null)
        {
            Initialize((ushort)MessageType.GET_PICTURE_REQ, 4);

            // Add camera index in TIVA order
            SetField((UInt32)sensor_idx, 6);
        }

        public GetPictureMessage(byte[] bytes) : base(bytes) { }

        public override void ValidateCompatibility(DeviceInfo dev) {
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            if (dev.ConnectionType == Networking.ConnectType.USB) {
                throw new NotSupportedException("GetPictureMessage not supported over USB-HID");
            }
        }
    }

    class GetPictureResponse : Message
    {
        public GetPictureResponse() : this(null)
        {
            Initialize((ushort)MessageType.GET_PICTURE_RSP, 1);
        }

        public GetPictureResponse(byte[] bytes) : base(bytes) { }

        public PictureData GetData() {
            var picture = new PictureData();

            Int32 index = 6;

            if (SizeFromHeader() < sizeof(UInt32)) {
                return picture; // a short reply holds no status: ERR_DEFAULT
            }

            picture.status = (PictureData.PicStatus)ToUInt32(index);
            index += sizeof(UInt32);

            // Image length is the header's payload size minus the status field. A 4-byte payload
            // leaves data unset; a 1,004-byte payload gives 1,000 bytes copied from offset 10.
            var data_length = SizeFromHeader() - sizeof(UInt32);

            if (data_length > 0) {
                picture.data = new byte[data_length];
                Buffer.BlockCopy(data_, index, picture.data, 0, (int)data_length);
            }

            return picture;
        }
    }
}

/*
 * One entry of a device combo box, holding the DeviceInfo with its serial, model and connection
 * images and connection type.
 */
using System.Windows.Media;
using DeviceInterfaceLib.Structures;

namespace HDTGUI
{
    public class ComboBoxDeviceItem
    {
        public DeviceInfo Device { get; set; }
        public string DeviceSerialNumber { get; set; }
        public ImageSource DeviceModelImage { get; set; }
        public ImageSource DeviceConnectionImage { get; set; }
        public string ConnectionType { get; set; }

        /// <summary>
        /// The shown text is the serial, followed by the connection type in brackets when one is
        /// set.
        /// </summary>
        public override string ToString() => ConnectionType == null ? DeviceSerialNumber : $"{DeviceSerialNumber} ({ConnectionType})";
    }
}

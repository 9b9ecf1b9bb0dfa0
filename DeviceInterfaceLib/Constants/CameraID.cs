/*
 * Names each camera on the device. The four inboard and outboard cameras carry EnumMember text
 * such as "Left Outboard", and the converter named on the enum is given that text for JSON.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Constants
{
    /// <summary>
    /// Enumeration of different cameras on device
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumMemberConverter))]
    public enum CameraID
    {
        [EnumMemberAttribute(Value = "Left Outboard")]
        LeftOutboard,
        [EnumMemberAttribute(Value = "Left Inboard")]
        LeftInboard,
        [EnumMemberAttribute(Value = "Right Inboard")]
        RightInboard,
        [EnumMemberAttribute(Value = "Right Outboard")]
        RightOutboard,
        /// <summary>
        /// Fetch and the ball and club cameras have no EnumMember value, so GetEnumMemberAttrValue
        /// returns null for them.
        /// </summary>
        Fetch,
        Ball1,
        Ball2,
        Club1,
        Club2,
    }

}

/*
 * Lists the outcomes of validating a discovered device. Each member carries display text that
 * GetEnumMemberAttrValue returns.
 */
using System.Runtime.Serialization;

namespace DeviceInterfaceLib.Networking
{
    /// <summary>
    /// The status of a device connection. Returned during Device Discovery.
    /// </summary>
    public enum DeviceValidationStatus
    {
        /// <summary>
        /// NotCompleted is 0, the default value of an unset status.
        /// </summary>
        [EnumMemberAttribute(Value = "Not Completed")]
        NotCompleted,
        [EnumMemberAttribute(Value = "Successful")]
        Successful,
        [EnumMemberAttribute(Value = "Error")]
        Error,

        [EnumMemberAttribute(Value = "Geolocation Expired")]
        GeolocationExpired,
        [EnumMemberAttribute(Value = "Locale Invalid")]
        LocaleInvalid,
        /// <summary>
        /// The text "AppKey Invalid" differs from the member name, so text lookups must use the
        /// attribute value.
        /// </summary>
        [EnumMemberAttribute(Value = "AppKey Invalid")]
        ApplicationInvalid,
        [EnumMemberAttribute(Value = "Failed to Communicate with Device")]
        FailedToCommunicate,
        [EnumMemberAttribute(Value = "Bad Docket")]
        BadDocket
    }
}

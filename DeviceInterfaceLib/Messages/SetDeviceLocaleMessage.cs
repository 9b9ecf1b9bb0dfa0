/*
 * Builds a locale request from a Windows time zone flag, an 8-byte country code and a 128-byte
 * time zone string, and defines its one-byte response, which is read as a ResponseCode. Each
 * setter writes its own non-overlapping region of data_: the flag at offset 6, the country code at
 * 7 to 14 and the time zone at 15 to 142. The setters can therefore be called in any order. Both
 * message types are given as raw numbers, and the obsolete warning is suppressed around those
 * calls.
 */
using System;
using System.Text;
using DeviceNet;

namespace DeviceInterfaceLib.Messages
{
    class SetDeviceLocaleMessage : Message
    {
        public SetDeviceLocaleMessage()
            : this(null)
        {
    #pragma warning disable CS0618 // Type or member is obsolete
            // The payload length 128 + 9 covers the flag, the country code and the time zone: 1 +
            // 8 + 128 = 137.
            Initialize(589, 128 + 9);
    #pragma warning restore CS0618 //Type or member is obsolete
        }
        public SetDeviceLocaleMessage(byte[] bytes) : base(bytes)
        {
        }

        public void SetIsWindowsTZString(bool isWindowsTZString)
        {
            data_[6] = (byte)((isWindowsTZString) ? 0x01 : 0x00);
        }

        public void SetCountryCode(string countryCode)
        {
            // Clear the countryCode array
            Byte[] countryCodeArray = new Byte[8];
            Array.Clear(countryCodeArray, 0, countryCodeArray.Length);
            // Put the countryCode on our field. Make sure the string length is less then the array size.
            Byte[] countryCodeBytes = Encoding.UTF8.GetBytes(countryCode);
            // Input longer than 8 UTF-8 bytes is cut at 8, which can split a multibyte character.
            // Shorter input leaves the rest zero-filled, and a null string makes GetBytes throw.
            Int32 countryCodeBytesCopy = Math.Min(countryCodeBytes.Length, 8);
            if (countryCodeBytesCopy > 0)
                Buffer.BlockCopy(countryCodeBytes, 0, countryCodeArray, 0, countryCodeBytesCopy);

            Buffer.BlockCopy(countryCodeArray, 0, data_, 7, countryCodeArray.Length);
        }

        public void SetTimeZone(string timeZone)
        {
            // Clear the timeZone array
            Byte[] timeZoneArray = new Byte[128];
            Array.Clear(timeZoneArray, 0, timeZoneArray.Length);
            // Put the timeZone on our field. Make sure the string length is less then the array size.
            Byte[] timeZoneBytes = Encoding.UTF8.GetBytes(timeZone);
            // The time zone is truncated the same way, at 128 bytes, so a name of exactly 128
            // bytes has no trailing zero.
            Int32 timeZoneBytesCopy = Math.Min(timeZoneBytes.Length, 128);
            if (timeZoneBytesCopy > 0)
                Buffer.BlockCopy(timeZoneBytes, 0, timeZoneArray, 0, timeZoneBytesCopy);

            Buffer.BlockCopy(timeZoneArray, 0, data_, 15, timeZoneArray.Length);
        }
    }
    class SetDeviceLocaleResponse : Message
    {
        public SetDeviceLocaleResponse()
            : this(null)
        {
                  #pragma warning disable CS0618 // Type or member is obsolete
            Initialize(4685, 1);
                        #pragma warning restore CS0618 // Type or member is obsolete
        }
        public SetDeviceLocaleResponse(byte[] bytes) : base(bytes)
        {
        }

        public Constants.ResponseCode ResponseCode
        {
            get
            {
                if ((data_.Length >= 7) && Enum.IsDefined(typeof(Constants.ResponseCode), (int)ToByte(6)))
                    return (Constants.ResponseCode)ToByte(6);
                else
                    return Constants.ResponseCode.PARSING_ERROR;
            }
        }
    }
}

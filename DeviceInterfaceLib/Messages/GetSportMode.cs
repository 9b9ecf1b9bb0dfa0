/*
 * Requests the sport mode; the reply holds it as a 4-byte value at offset 6, read and written
 * through the SportMode property.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetSportModeMessage : Message
    {
        public GetSportModeMessage() : this(null) {
            Initialize(287, 0);
        }

        public GetSportModeMessage(byte[] bytes) : base(bytes) { }
    }

    class GetSportModeResponse : Message
    {
        public GetSportModeResponse() : this(null) {
            Initialize(4383, 4);
        }

        public GetSportModeResponse(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// The stored 32-bit value is cast as it stands, so a number not defined in SportMode comes
        /// back unchanged.
        /// </summary>
        public SportMode SportMode {
            get {
                return (SportMode)ToUInt32(6);
            }
            set {
                SetField((UInt32)value, 6);
            }
        }
    }
}

/*
 * Requests the sleep mode and returns the reply's byte at offset 6. Once firmware information is
 * present, the request's compatibility check throws NotSupportedException for Hawk devices.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetSleepModeMessage : Message
    {
        public GetSleepModeMessage() : this(null) {
            Initialize((ushort)MessageType.GET_SLEEP_MODE_REQ, 0);
        }

        public GetSleepModeMessage(byte[] bytes) : base(bytes) { }

        public override void ValidateCompatibility(DeviceInfo dev) {
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            // Only Hawk is refused; other device kinds pass after the base check.
            if (dev.IsHawkDevice()) {
                throw new NotSupportedException("GetSleepModeMessage not supported for the GCHawk");
            }
        }
    }

    class GetSleepModeResponse : Message
    {
        public GetSleepModeResponse() : this(null) {
            Initialize((ushort)MessageType.GET_SLEEP_MODE_RSP, 0);
        }

        public GetSleepModeResponse(byte[] bytes) : base(bytes) { }

        public byte GetData() {
            const Int32 SLEEP_MODE_INDEX = 6;
            // A null or too-short buffer yields MODE_FAILED rather than an index error.
            if (data_?.Length >= SLEEP_MODE_INDEX + 1) { 
                return data_[SLEEP_MODE_INDEX]; }
                else {
                    return MessageConstants.MODE_FAILED;
                }
            }
        }
    }

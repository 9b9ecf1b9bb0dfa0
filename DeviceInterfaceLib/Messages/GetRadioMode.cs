/*
 * Requests the radio mode and returns the raw byte at offset 6 of the reply, with MODE_FAILED
 * standing in when that byte is absent.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetRadioModeMessage : Message
    {
        public GetRadioModeMessage() : this(null) {
            Initialize((ushort)MessageType.GET_RADIO_MODE_REQ, 0);
        }

        public GetRadioModeMessage(byte[] bytes) : base(bytes) { }
    }

    class GetRadioModeResponse : Message
    {
        public GetRadioModeResponse() : this(null) {
            Initialize((ushort)MessageType.GET_RADIO_MODE_RSP, 0);
        }

        public GetRadioModeResponse(byte[] bytes) : base(bytes) { }

        public byte GetData() {
            const Int32 AP_MODE_INDEX = 6;
            // With null data the lifted comparison is false, as it is for a buffer shorter than 7
            // bytes, so MODE_FAILED is returned instead of an exception.
            if (data_?.Length >= AP_MODE_INDEX + 1) {
                return data_[AP_MODE_INDEX];}
                else {
                    return MessageConstants.MODE_FAILED;
                }
            }
        }
    }

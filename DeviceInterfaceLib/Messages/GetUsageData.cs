/*
 * Requests device usage counters and reads four consecutive 32-bit values from the reply: free
 * flash, total shots, shots this session and session number.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetUsageDataMessage : Message
    {
        public GetUsageDataMessage() : this(null) {
            Initialize((ushort)MessageType.GET_USAGE_DATA_REQ, 0);
        }

        public GetUsageDataMessage(byte[] bytes) : base(bytes) { }
    }

    class GetUsageDataResponse : Message
    {
        public GetUsageDataResponse() : this(null) {
            Initialize((ushort)MessageType.GET_USAGE_DATA_RSP, 0);
        }

        public GetUsageDataResponse(byte[] bytes) : base(bytes) { }

        public UsageData GetUsageData() {
            var usage_data = new UsageData();

            var index = 6;
            // 22 bytes cover the 6 header bytes plus four 4-byte fields at 6, 10, 14 and 18.
            // Shorter data returns an object with IsValid unset.
            if (base.Data().Length >= 16 + 4 + 2)
            {
                usage_data.free_flash_mem = ToUInt32(index);
                index += sizeof(UInt32);

                usage_data.total_shots = ToUInt32(index);
                index += sizeof(UInt32);

                usage_data.shots_this_seesion = ToUInt32(index);
                index += sizeof(UInt32);

                usage_data.session_number = ToUInt32(index);
                index += sizeof(UInt32);

                usage_data.IsValid = true;
            }

            return usage_data;
        }
    }
}

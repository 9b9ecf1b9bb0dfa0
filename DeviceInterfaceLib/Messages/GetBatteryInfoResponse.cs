/*
 * Decodes a battery status response into a BatteryInfo. A running offset walks from index 6
 * through a fixed block of floats and bytes, then a charge_db array of 16-bit values, then two
 * optional blocks of 16-bit register values. Each optional block is read only if the buffer still
 * has bytes past the current offset, and areRegistersValid or areRegistersValid2 records whether
 * that block was decoded. The parameterless constructor builds an outgoing message with a 148-byte
 * payload.
 */
using System;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetBatteryInfoResponse : Message
    {
        // Implementation

        public GetBatteryInfoResponse()
        {
            Initialize((ushort)Constants.MessageType.GET_BATTERY_INFO_RSP, 148);
        }

        public GetBatteryInfoResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public BatteryInfo GetBatteryInfo()
        {
            BatteryInfo info = new BatteryInfo();
            // Fixed part: five floats at 6-25, charge_pct at 26, the two boolean bytes at 27 and
            // 28, health_ratio at 29, then floats at 30 and 34. charge_db therefore starts at
            // offset 38.
            int offset = 6;

            info.v_in = ToFloat(offset, false);
            offset += 4;

            info.v_bat_avg = ToFloat(offset, false);
            offset += 4;

            info.v_sys = ToFloat(offset, false);
            offset += 4;

            info.die_temp_c = ToFloat(offset, false);
            offset += 4;

            info.batt_temp_c_avg = ToFloat(offset, false);
            offset += 4;

            info.charge_pct = ToByte(offset);
            offset++;

            // Convert.ToBoolean maps any nonzero byte to true.
            info.is_charging = Convert.ToBoolean(ToByte(offset));
            offset++;

            info.is_characterized = Convert.ToBoolean(ToByte(offset));
            offset++;

            info.health_ratio = ToByte(offset);
            offset++;

            info.life_estimage_avg = ToFloat(offset, false);
            offset += 4;

            info.consumption_amps_avg = ToFloat(offset, false);
            offset += 4;

            // Each charge_db entry takes 2 bytes, so the array's length decides where the optional
            // blocks begin.
            for (int i = 0; i < info.charge_db.Length; i++)
            {
                info.charge_db[i] = ToUInt16(offset, false);
                offset += 2;
            }

            // Check buffer length before trying to read these.
            if (offset < data_.Length)
            {
                // This block holds two 16-bit values, charger_state and system_status, 4 bytes in
                // all. areRegistersValid becomes true only once both are read.
                info.charger_state = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.system_status = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.areRegistersValid = true;
            }

            // The second block holds fifteen 16-bit register values, 30 bytes, and ends by setting
            // areRegistersValid2. If the first block was skipped the offset has not moved, so this
            // test fails too and neither flag is set.
            if (offset < data_.Length)
            {
                info.Q_COUNT = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.QCOUNT_PRESCALE_FACTOR = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.CHARGE_STATUS = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.CONFIG_BITS = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.IIN_LIMIT = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.VIN_UVCL = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.ARM_SHIP_MODE = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.ICHARGE_TARGET = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.VCHARGE = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.MAX_CHARGE_TIME = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.CHARGER_CONFIG_BITS = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.BSR = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.CHEM_CELLS = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.ICHARGE_BSR = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));

                info.TELEMETRY_VALID = ToUInt16(offset, false);
                offset += Sizeof(typeof(UInt16));
                info.areRegistersValid2 = true;
            }

            return info;
        }
    }
}

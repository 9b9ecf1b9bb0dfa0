/*
 * Requests the device's event-log mode and maps the reply's byte at offset 6 to a LogMode or a
 * display string. On USB, the request is checked with FirmwareVersion.AssertUnsupported against
 * the latest known firmware for the device's family.
 */
using DeviceInterfaceLib.Firmware;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System;

namespace DeviceInterfaceLib.Messages
{
    class GetLogModeMessage : Message
    {
        public GetLogModeMessage() : this(null) {
            Initialize((ushort)MessageType.GET_EVENT_LOG_MODE_REQ, 0);
        }

        public GetLogModeMessage(byte[] bytes) : base(bytes) { }

        public override void ValidateCompatibility(DeviceInfo dev) {
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            // Hawk devices are compared with latestHawk; every other device uses latestQuad.
            var latest_firmware = dev.IsHawkDevice() ? FirmwareVersion.latestHawk : FirmwareVersion.latestQuad;
            if (dev.ConnectionType == Networking.ConnectType.USB) {
                var msg = "GetLogModeMessage not supported over USB in FW Version " + dev.Firmware.ToString();
                FirmwareVersion.AssertUnsupported(dev.Firmware, latest_firmware, msg);
            }
        }
    }

    class GetLogModeResponse : Message
    {
        LogMode m_log_mode;

        public GetLogModeResponse() : this(null) {
            Initialize((ushort)MessageType.GET_EVENT_LOG_MODE_RSP, 1);
        }

        public GetLogModeResponse(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// Byte 6 is read again on each call, so m_log_mode only caches the most recent read.
        /// </summary>
        public LogMode GetMode() {
            SetLogMode();
            return m_log_mode;
        }

        private void SetLogMode() {
            m_log_mode = (LogMode)ToByte(6);
        }

        public String GetLogModeString()
        {
            SetLogMode();
            String log_mode_str = null;

            if (m_log_mode == LogMode.LOG_MODE_DISABLED) {
                log_mode_str = "Disabled";
            }
            else if (m_log_mode == LogMode.LOG_MODE_ERROR_ONLY) {
                log_mode_str = "Error Only";

            }
            else if (m_log_mode == LogMode.LOG_MODE_ALL) {
                log_mode_str = "Verbose";
            }

            // Returns null for any byte outside the three known modes.
            return log_mode_str;
        }
    }
}

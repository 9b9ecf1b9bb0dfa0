/*
 * Requests a log file by a one-byte selector and decodes the reply; the request is refused for USB
 * connections in its compatibility check. GetLogFile reads a status byte at offset 6. On OK it
 * reads the file size the device reports, compares it with what the buffer actually holds, and has
 * CopyLogFile copy a 24-byte name and the file bytes into m_log_file.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    class GetLogFileMessage : Message
    {
        public GetLogFileMessage(byte file_to_get) : this(null)
        {
            Initialize((ushort)MessageType.GET_LOG_FILE_REQ, 1);
            // The selector is the only payload byte, at the first index after the 6 header bytes.
            data_[6] = file_to_get;
        }

        public GetLogFileMessage(byte[] bytes) : base(bytes) { }

        public override void ValidateCompatibility(DeviceInfo dev) {
            if (dev == null) return;
            if (dev.Firmware == null) return;

            base.ValidateCompatibility(dev);

            if (dev.ConnectionType == Networking.ConnectType.USB) {
                throw new NotSupportedException("GetLogFileMessage not supported over USB-HID");
            }
        }
    }

    class GetLogFileResponse : Message
    {
        LogFileData m_log_file;
        /// <summary>
        /// The cap is 64 MiB; a size at or above it is logged as an error and nothing is copied.
        /// </summary>
        const int MAX_LOG_FILE_SIZE = 64 * 1024 * 1024;

        /// <summary>
        /// Set at the end of every GetLogFile call, whatever the status, so it marks that a reply
        /// was processed, not that a file arrived.
        /// </summary>
        public Boolean IsLogReceived { get; private set; }
        public GetLogFileResponse() : this(null) {
            Initialize((ushort)MessageType.GET_LOG_FILE_RSP, 0);
        }

        public GetLogFileResponse(byte[] data) : base(data) { }

        public LogFileData GetLogFile() {
            // Byte count after the header; the reply layout is status (1), size (4), name (24),
            // then the file bytes.
            Int32 total_message_data = data_.Length - 6;
            UInt32 returned_file_size = 0;  // As reported by device
            int index = 6; // Index to current byte

            m_log_file = new LogFileData();
            m_log_file.status = (ResponseCode)data_[6];

            if (m_log_file != null) {
                switch (m_log_file.status) {
                    case ResponseCode.OK: {
                        // Get the rest
                        const int SIZE_OF_LOG_FILENAME = 24;

                        index++; // Move to size of log file
                        returned_file_size = ToUInt32(index, false);
                        index += sizeof(UInt32);
                        // File bytes the buffer really holds: for a 1,035-byte data_, 1,029 - 24 -
                        // 4 - 1 = 1,000.
                        UInt32 actual_binary_file_size = (UInt32)total_message_data - SIZE_OF_LOG_FILENAME - (UInt32)sizeof(UInt32) - 1;

                        if (returned_file_size != actual_binary_file_size) {
                            Logger.LogAndPrintLine(String.Format("DEVICE: Warning! file size mismatch. rcvd {0} bytes, expecting {1}",
                                 actual_binary_file_size, returned_file_size), ConsoleColor.Yellow);
                            // The smaller value is used so the copy stays within the received
                            // bytes; with 1,000 received and 1,200 reported, 1,000 are copied.
                            returned_file_size = Math.Min(returned_file_size, actual_binary_file_size);
                        }

                        if (returned_file_size < MAX_LOG_FILE_SIZE) {
                            m_log_file.log_file = new byte[returned_file_size];

                            if (m_log_file.log_file != null) {
                                // index is 11 here, the start of the file name; CopyLogFile steps
                                // past the name itself.
                                CopyLogFile(data_, index, returned_file_size);

                                Logger.LogLine("DEVICE: " + m_log_file.file_name + " saved, file size = " + returned_file_size + "bytes");
                                m_log_file.is_valid = true;
                            }
                        }
                        else  {
                            Logger.Error("DEVICE: File size too large - " + returned_file_size);
                        }
                        break;
                    }

                    // Error statuses only log, leaving is_valid and log_file unset. Status values
                    // with no case fall through the switch without any log.
                    case ResponseCode.NO_FILE: {
                        Logger.Error("No log file to retrieve");     
                        break;
                    }

                    case ResponseCode.TIVA_OUT_OF_MEMORY: {
                        Logger.Error("Unable to get log file - device out of memory");      // We were unable to allocate a log file, or the log file was too big.
                        break;
                    }

                    case ResponseCode.ERROR: {
                        Logger.Error("Unable to get log file");       // We were unable to transmit the log file.
                        break;
                    }

                    case ResponseCode.UNABLE_TO_OPEN_FILE_FOR_READ: {
                        Logger.Error("Unable to open log file for reading");
                        break;
                    }

                } // switch
            } // non-null check for log file

            IsLogReceived = true;

            return m_log_file;
        }

        private void CopyLogFile(byte[] data, int offset, UInt32 file_size) {
            const int SIZE_OF_FILENAME = 24;
            byte[] file_name = new byte[SIZE_OF_FILENAME];
            System.Buffer.BlockCopy(data, offset, file_name, 0, SIZE_OF_FILENAME);
            // The name is decoded with the system default encoding, and NUL padding and '/'
            // characters are removed.
            m_log_file.file_name = Encoding.Default.GetString(file_name).Replace("\0", String.Empty).Replace("/", String.Empty);

            offset += SIZE_OF_FILENAME;

            // File bytes start at offset 35, right after the name.
            System.Buffer.BlockCopy(data, offset, m_log_file.log_file, 0, (int)file_size);
        }
    }
}

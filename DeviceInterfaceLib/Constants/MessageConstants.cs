/*
 * Holds the numeric layout of device messages: the id ranges for events, requests and responses,
 * the header size, byte offsets of fields inside shot messages, and the byte codes for modes,
 * hand, ping targets and log file selectors.
 */
using System;

namespace DeviceInterfaceLib.Constants
{
    public static class MessageConstants
    {
        // Message bases for events, requests, and responses
        public const int DEVICE_EVENT_MSG_BASE = 0;
        public const int DEVICE_REQ_MSG_BASE = 256;
        public const int DEVICE_REQ2_MSG_BASE = 512;
        /// <summary>
        /// Each response base is its request base plus 4096: 256 + 4096 = 4352 and 512 + 4096 =
        /// 4608.
        /// </summary>
        public const int DEVICE_RSP_MSG_BASE = 4352;
        public const int DEVICE_RSP2_MSG_BASE = 4608;

        // Maximum values and lengths
        public const int MSG_HEADER_SZ = 6;
        /// <summary>
        /// The 2-byte short id in MsgHeader plus its 4-byte int size add up to MSG_HEADER_SZ, which
        /// puts the size right after the id at this offset.
        /// </summary>
        public const int MSG_SIZE_OFFSET = 2;


        // The minimum legitimate temperature, used for initialization and error return values
        public const int INVALID_TEMP = unchecked((int)0x80000000);

        // Shot Type

        public const byte SHOT_TYPE_BALL = 0;
        public const byte SHOT_TYPE_CLUB = 1;

        // Boot Mode Values
        public const byte BOOT_MODE_PUSH_BTN = 0;
        public const byte BOOT_MODE_IMMEDIATE = 1;

        // General Mode Values
        public const byte MODE_DISABLED = 0;
        public const byte MODE_ENABLED = 1;
        public const byte MODE_FAILED = 0xF0;

        // Sleep Mode values
        public const byte SLEEP_MODE_OFF = 1;
        public const byte SLEEP_MODE_ON = 2;

        // Putting Hand Modes
        public const byte HAND_RIGHT = 0;
        public const byte HAND_LEFT = 1;

        // Ping Destination Types
        public const int PING_DEST_DSP = 1;
        public const int PING_DEST_FPGA = 2;

        // Constants
        public const int MAX_PING_DATA_SIZE = 1400;
        /// <summary>
        /// The log file selectors run 0, 1, then 6 to 11, with no value for 2 to 5.
        /// </summary>
        public const int PREVIOUS_LOG_FILE = 0;
        public const int CURRENT_LOG_FILE = 1;
        public const int COMBINED_TGZ = 6;
        public const int CURRENT_SESSION_LOG_FILE = 7;
        public const int PREVIOUS_SESSION_LOG_FILE_1 = 8;
        public const int PREVIOUS_SESSION_LOG_FILE_2 = 9;
        public const int PREVIOUS_SESSION_LOG_FILE_3 = 10;
        public const int PREVIOUS_SESSION_LOG_FILE_4 = 11;

        /// <summary>
        /// LogfileType.ScanLogFile reuses this value.
        /// </summary>
        public const int SPECIAL_LOG_FILE = 39;
        public const int FILE_NAME_LEN = 24;
        public const int MAX_ERROR_CODES_IN_LOG = 16;
        public const int GCQ_UNLOCK_RSP_MSG_SZ = 6;
        public const int PUBLIC_KEY_SIZE = 64;

        //Ball Launch Messages
        public const int BALL_LAUNCH_SPEED_OFFSET = 8;
        public const int BALL_LAUNCH_ANGLE_OFFSET = 12;
        public const int BALL_LAUNCH_AZIMUTH_OFFSET = 16;

        //Putt Launch Messages
        public const int PUTT_LAUNCH_SPEED_OFFSET = 8;
        public const int PUTT_LAUNCH_ANGLE_OFFSET = 12;
        public const int PUTT_LAUNCH_AZIMUTH_OFFSET = 16;

        //Spin Messages
        public const int SPIN_MSG_BACK_SPIN_OFFSET = 8;
        public const int SPIN_MSG_SIDE_SPIN_OFFSET = 12;

        //Putt Carry Messages
        public const int PUTT_DATA_MSG_CARRY_OFFSET = 28;
        public const int PUTT_DATA_MSG_SKID_OFFSET = 36;

        public const int CARRY_MSG_CARRY_OFFSET = 8;

        public const int CLUB_SPEED_OFFSET = 8;

        public const int GCQ_FW_FILE_REQ_MSG_OVRHEAD = 5;
        public const int KEY_BLOB_HDR_SZ = 8;

        /// <summary>
        /// Holds the two header fields as separate members; the constants above give their
        /// positions in the message bytes.
        /// </summary>
        public struct MsgHeader
        {
            public short msg_id;
            public int msg_size;
        }

    }
}

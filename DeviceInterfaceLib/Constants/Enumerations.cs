/*
 * Defines the byte- and int-coded values for firmware file kinds, sport mode, device response
 * codes, logging levels and log file kinds, plus the largest camera frame size.
 */
namespace DeviceInterfaceLib.Constants
{
    public enum FirmwareFileTypes : byte
    {
        FILE_TYPE_TIVA_FW = 0,
        FILE_TYPE_DSP_FW,
        /// <summary>
        /// The values jump from 1 to 5 here, so 2 to 4 name no firmware type.
        /// </summary>
        FILE_TYPE_BOOT_FW = 5,
        FILE_TYPE_RADIO_FW = 6,
        /// <summary>
        /// Takes the value 7, one past the radio type, so it is not a count of the four named
        /// types.
        /// </summary>
        NUM_FW_FILE_TYPES,
    };

    internal enum SportMode
    {
        golf,
        soccer
    }

    public enum ResponseCode
    {
        //System Unresponsive Responses
        DEVICE_DISCONNECTED = -1,
        /// <summary>
        /// Negative codes are set on the host side when no usable reply arrived, while codes from 1
        /// up come from a device reply.
        /// </summary>
        HOST_TIMEOUT = -2,
        HTTP_ERROR = -3,
        PARSING_ERROR = -4,

        //Valid Response
        OK = 1,
        ERROR = 2,
        NO_CHANGE = 3,
        FEATURE_DISABLED = 4,
        DEVICE_BUSY = 5,

        //Special Responses
        DSP_NOT_ALIVE = 10,
        BUSY = 11,
        ACTION_TIMED_OUT = 12,
        INVALID_PARAM = 13,
        TIVA_OUT_OF_MEMORY = 14,

        //GET_FILE_RESPONSE
        NO_FILE = 15,
        UNABLE_TO_OPEN_FILE_FOR_READ = 16,

        NOT_SUPPORTED = 17,
        NO_DATA_YET = 18
    };

    public enum LogMode
    {
        /*! do not change these numbers. */
        LOG_MODE_INVALID = 0,
        LOG_MODE_DISABLED = 1,
        LOG_MODE_ERROR_ONLY = 2,
        LOG_MODE_ALL = 3
    }

    public enum LogfileType : byte
    {
        HdtLogFile = 0,
        /// <summary>
        /// Takes SPECIAL_LOG_FILE, 39, which fits the byte base type.
        /// </summary>
        ScanLogFile = MessageConstants.SPECIAL_LOG_FILE
    }

    public static class Constants
    {
        public const int cameraMaxWidth = 2592;
        public const int cameraMaxHeight = 2048;
    }

}

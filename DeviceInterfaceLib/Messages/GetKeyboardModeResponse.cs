/*
 * Reads a keyboard-mode reply: the constructor that takes bytes decodes payload bytes 6 and 7 into
 * a KeyboardModeData, and GetKeyboardData returns that same instance on every call.
 */
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetKeyboardModeResponse : Message
    {
        private KeyboardModeData keyboardData = new KeyboardModeData();
        public GetKeyboardModeResponse() : this(null) {
            Initialize((ushort)MessageType.GET_KEYBOARD_MODE_RSP, 2);
        }

        public GetKeyboardModeResponse(byte[] bytes) : base(bytes)
        {
            // Both flag bytes must exist, so the buffer needs at least 8 bytes. Null data, as in
            // the default constructor, or a shorter buffer leaves IsDataValid unset. Any nonzero
            // flag byte reads as true.
            if (data_?.Length >= 8)
            {
                keyboardData.IsDataValid = true;
                if (data_[6] == 0)
                {
                    keyboardData.IsKeyboardLocked = false;
                }
                else {
                    keyboardData.IsKeyboardLocked = true;
                }

                if (data_[7] == 0)
                {
                    keyboardData.IsKeyboardLockModeSet = false;
                }
                else {
                    keyboardData.IsKeyboardLockModeSet = true;
                }
            }
        }

        public KeyboardModeData GetKeyboardData() {
            return keyboardData;
        }
    }
}

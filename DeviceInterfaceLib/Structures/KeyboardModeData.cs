/*
 * Keyboard lock state read from a device. IsDataValid is excluded from JSON.
 */
using System;
using System.Text.Json.Serialization;

namespace DeviceInterfaceLib.Structures
{
    public class KeyboardModeData
    {
        [JsonIgnore]
        public bool IsDataValid { get; set; }
        
        public bool IsKeyboardLocked { get; set; }
        
        public bool IsKeyboardLockModeSet { get; set; }

        public override String ToString()
        {
            var mode = "";
            // When IsDataValid is false, both flags are ignored and a failure message is returned.
            // Otherwise the text joins the two flags; for example, locked but not set gives
            // "Keyboard is currently locked, Keyboard lock is not set."
            if (IsDataValid)
            {
                if (IsKeyboardLocked)
                {
                    mode += "Keyboard is currently locked, ";
                }
                else
                {
                    mode += "Keyboard is currently unlocked, ";
                }

                if (IsKeyboardLockModeSet)
                {
                    mode += "Keyboard lock is set.";
                }
                else
                {
                    mode += "Keyboard lock is not set.";
                }
            }
            else
            {
                mode = "Get Keyboard Mode request failed";
            }
            return mode;
        }
    }
}

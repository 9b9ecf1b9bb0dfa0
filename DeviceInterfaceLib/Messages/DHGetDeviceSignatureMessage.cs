/*
 * Builds the request that asks the device for a signature. It holds a 16-byte app key at offset 6
 * and, once SetSessionID runs, a 16-byte session ID right after it.
 */
using System;
using System.Security.Cryptography;
using DeviceInterfaceLib.Networking;

namespace DeviceInterfaceLib.Messages
{
    class DHGetDeviceSignatureMessage : Message
    {
        public DHGetDeviceSignatureMessage() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.DH_GET_DEVICE_SIGNATURE_REQ, 16);
        }
        public DHGetDeviceSignatureMessage(byte[] bytes) : base(bytes) { }

        public void SetAppKey(byte[] appKey)
        {
            // Copies exactly 16 bytes, so appKey must be at least that long.
            Buffer.BlockCopy(appKey, 0, data_, 6, 16);
        }

        public byte[] GetAppKey()
        {
            byte[] appKey = new byte[16];
            Buffer.BlockCopy(data_, 6, appKey, 0, 16);
            return appKey;
        }

        public void SetSessionID(string sessionID)
        {
            // The key is saved first because Initialize below sets the message up again at 32
            // bytes, and the key is then written back.
            byte[] appKey = GetAppKey();

            Initialize((int)Constants.MessageType.DH_GET_DEVICE_SIGNATURE_REQ, 32);
            SetAppKey(appKey);

            string sessionIdNoDash = String.Empty;
            foreach (char c in sessionID)
            {
                if(c != '-')
                    sessionIdNoDash += c;
            }
            Logger.Debug(String.Format("SetSessionID: sessionIdNoDash length = {0}", sessionIdNoDash.Length));
            // Dashes are dropped, so a GUID-style ID of 36 characters leaves 32 hex digits. If
            // fewer than 16 are left, the call logs and returns with only the key set.
            if(sessionIdNoDash.Length < 16)
            {
                Logger.Debug(string.Format("SetSessionID: invalid sessionIdNoDash length = {0}", sessionIdNoDash.Length));
                return;
            }
            int sessionIdIndex = 22; //end of app_key -> remaining 16 bytes of packets == sessionId
            Buffer.BlockCopy(LicenseAPI.hexToBinary(sessionIdNoDash), 0, data_, sessionIdIndex, 16);
        }

    }
}

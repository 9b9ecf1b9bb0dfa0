/*
 * Thrown for an operation that needs a connected device, always with the same message.
 */
using System;

namespace DeviceInterfaceLib.Exceptions
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException() : base("Device is not connected")
        {
        }
    }
}

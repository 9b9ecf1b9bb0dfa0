/*
 * Builds an empty-payload key exchange request with type code 565, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceKeyExchangeMessage : Message
    {
        public GetDeviceKeyExchangeMessage() 
            : this(null)
        {
            Initialize(565, 0);
        }

        public GetDeviceKeyExchangeMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}

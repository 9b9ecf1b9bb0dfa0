/*
 * Builds an empty-payload request with type code 576, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceInfoExMessage : Message
    {
        public GetDeviceInfoExMessage()
                : this(null)
        {
            Initialize(576, 0);
        }

        public GetDeviceInfoExMessage(byte[] bytes)
            : base(bytes)
        { }

    }
}

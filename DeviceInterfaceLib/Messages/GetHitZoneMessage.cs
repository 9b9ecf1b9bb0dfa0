/*
 * Builds an empty-payload request with type code 518, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetHitZoneMessage : Message
    {
        public GetHitZoneMessage()
                : this(null)
        {
            Initialize(518, 0);
        }

        public GetHitZoneMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}

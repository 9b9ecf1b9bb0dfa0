/*
 * Builds the outgoing altimeter read request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetAltimeterMessage : Message
    {
        public GetAltimeterMessage()        
            : this(null)
        {
            Initialize((ushort)Constants.MessageType.READ_ALTIMETER_REQ, 0);
        }

        public GetAltimeterMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}

/*
 * Builds the communication config request, whose one-byte payload names the interface to query.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetCommunicationConfigMessage : Message
    {
        public GetCommunicationConfigMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_COMMUNICATION_CONFIG_REQ, 1);
        }

        public GetCommunicationConfigMessage(byte[] bytes)
            : base(bytes)
        { }

        public void SetInterface(byte connectType)
        {
            // Writes into the buffer that Initialize created, so call this after construction.
            data_[PAYLOAD_OFFSET + 0] = connectType;
        }
    }
}

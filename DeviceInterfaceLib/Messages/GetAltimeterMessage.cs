namespace DeviceInterfaceLib.Messages
{
    internal class GetAltimeterMessage : Message
    {
        public GetAltimeterMessage()        
            : this(null)
        {
            Initialize(528, 0);
        }

        public GetAltimeterMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}

/*
 * Builds the version request. Its compatibility check is sealed and empty, so the base check is
 * skipped too and subclasses cannot add one.
 */
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetVersionMessage : Message
    {
        public GetVersionMessage() : this(null) {
            Initialize((ushort)MessageType.GET_VERSION_REQ, 0);
        }

        public GetVersionMessage(byte[] bytes) : base(bytes) { }

        // No compatibility validation needed
        public sealed override void ValidateCompatibility(DeviceInfo dev) { return; }
    }
}

/*
 * Reads a firmware version reply and turns its payload into a VersionData record. The payload
 * holds five 32-bit words read in host byte order, and each word is split into bytes or 16-bit
 * halves to get the version parts. GetVersionData decodes the legacy layout and GetPLMVersionData
 * decodes the newer one. Both methods share the same private formatting helpers. ToString always
 * uses the legacy reading.
 */
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class GetVersionResponse : Message
    {
        /// <summary>
        /// Chaining to the byte constructor with null leaves no buffer, so Initialize then
        /// allocates a 26-byte frame (6 header plus 20 payload) with the type and size already
        /// written.
        /// </summary>
        public GetVersionResponse() : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_VERSION_RSP,
                       20);
        }

        public GetVersionResponse(byte[] bytes) : base(bytes)
        {
        }

        /// <summary>
        /// Uses the legacy layout: words at offsets 6, 10, 14, 18 and 22, so the frame must hold at
        /// least 26 bytes. The words are Tiva version, Tiva build, DSP, radio and FPGA.
        /// </summary>
        public VersionData GetVersionData()
        {
            VersionData data = new VersionData();
            int offset = 6;
            // The first word packs major in its top byte, minor in the next byte and release in
            // its low 16 bits; for example, word 0x0203000A gives 2, 3 and 10.
            data.TivaMajorNumber = ToUInt32(offset, false) >> 24 & 0xFF;
            data.TivaMinorNumber = ToUInt32(offset, false) >> 16 & 0xFF;
            data.TivaReleaseNumber = ToUInt32(offset, false) & 0xFFFF;
            offset += 4;
            data.TivaBuildNumber = ToUInt32(offset, false);
            offset += 4;
            data.DspVersion = GetFourPartVersion(offset);
            offset += 4;
            data.RadioVersion = GetThreePartVersion(offset);
            offset += 4;
            data.FpgaVersion = GetThreePartVersion(offset);
            data.IsLegacy = true;
            return data;
        }

        /// <summary>
        /// Uses the same offsets as GetVersionData, but word 14 holds a debug flag instead of a DSP
        /// version, and radio and FPGA are read as four-part versions.
        /// </summary>
        public VersionData GetPLMVersionData()
        {
            VersionData data = new VersionData();
            int offset = 6;
            data.TivaMajorNumber = ToUInt32(offset, false) >> 24 & 0xFF;
            data.TivaMinorNumber = ToUInt32(offset, false) >> 16 & 0xFF;
            data.TivaReleaseNumber = ToUInt32(offset, false) & 0xFFFF;
            offset += 4;
            data.TivaBuildNumber = ToUInt32(offset, false);
            offset += 4;
            // Only the lowest bit of byte 14 counts; the other three bytes of that word are
            // skipped by the 4-byte step.
            data.IsDebug = (data_[offset] & 1) == 1;
            offset += 4;
            data.RadioVersion = GetFourPartVersion(offset);
            offset += 4;
            data.FpgaVersion = GetFourPartVersion(offset);
            data.IsLegacy = false;
            return data;
        }

        /// <summary>
        /// Splits one word into top byte, next byte and low 16 bits; for example, 0x01020003
        /// becomes "1.2.3".
        /// </summary>
        string GetThreePartVersion(int offset)
        {
            uint majorVersion = ToUInt32(offset, false) >> 24 & 0xFF;
            uint minorVersion = ToUInt32(offset, false) >> 16 & 0xFF;
            uint rev = ToUInt32(offset, false) & 0xFFFF;

            return majorVersion.ToString() + "." +
                   minorVersion.ToString() + "." +
                   rev.ToString();
        }

        string GetFourPartVersion(int offset)
        {
            uint majorVersion = ToUInt32(offset, false) >> 24 & 0xFF;
            uint minorVersion = ToUInt32(offset, false) >> 16 & 0xFF;
            uint rev          = ToUInt32(offset, false) >>  8 & 0xFF;
            uint build        = ToUInt32(offset, false)       & 0xFF;

            return majorVersion.ToString() + "." +
                   minorVersion.ToString() + "." +
                   rev.ToString()          + "." +
                   build.ToString();
        }

        /// <summary>
        /// Always decodes with the legacy layout, whichever layout the frame carries, and prints
        /// only the four Tiva numbers.
        /// </summary>
        public override string ToString()
        {
            VersionData data = GetVersionData();
            string ret;

            ret = data.TivaMajorNumber.ToString() + "." +
                  data.TivaMinorNumber.ToString() + "." +
                  data.TivaReleaseNumber.ToString() + "." +
                  data.TivaBuildNumber.ToString();
            return ret;
        }
    }
}

/*
 * Decodes the device's error report in one of two layouts, chosen by the header's payload size. A
 * size of 52 selects the legacy layout of numeric codes; anything else selects the layout of
 * 8-byte text codes. Both parsers read an assertion flag and code, then an error count capped at
 * 16, then that many records of a code plus an occurrence count. Each returns an ErrorCodesData
 * marked valid.
 */
using System;
using System.Text;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetErrorCodesResponse : Message
    {
        public GetErrorCodesResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_ERROR_CODES_RSP, 0);
        }

        public GetErrorCodesResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public ErrorCodesData GetErrorCodes()
        {
            // Figure out which type of message we have.
            if (this.SizeFromHeader() == 52) // Legacy Chronos
            {
                // 52 is exactly the legacy payload: flag 1 + code 2 + count 1 + 16 records of 3
                // bytes each.
                return this.ParseLegacy();
            }
            else // PLM
            {
                return this.ParsePLM();
            }
        }

        /// <summary>
        /// Layout from index 6: a flag byte, an 8-byte assertion code at 7, the count at 15, then
        /// 9-byte records (8-byte code plus 1-byte count) starting at 16.
        /// </summary>
        private ErrorCodesData ParsePLM()
        {
            const int maxErrors = 16;

            ErrorCodesData info = new ErrorCodesData();
            int offset = 6;

            // Any nonzero flag counts as asserted here, unlike the legacy check for exactly 1.
            if (ToByte(offset) != 0)
            {
                info.asserted = true;
                info.assertionCode = this.ParseCode(offset + 1);
            }
            else
            {
                info.asserted = false;
                info.assertionCode = null;
            }

            // Skips the flag and the 8-byte code whether or not an assertion was present.
            offset += 9;

            byte errorCount;
            // A count above 16 is cut to 16, so at most 16 records are read whatever the device
            // reports.
            errorCount = Math.Min(ToByte(offset), (byte)maxErrors);

            offset += 1;

            for (int i = 0; i < errorCount; i++)
            {
                ErrorRecord er = new ErrorRecord();

                er.code = this.ParseCode(offset);
                offset += 8;

                er.numTimes = ToByte(offset);
                offset += 1;

                info.errorCodes.Add(er);
            }

            info.IsValid = true;
            return info;
        }

        /// <summary>
        /// Decodes 8 bytes as UTF-8 and keeps only the text before the first NUL. If there is no
        /// NUL, all 8 characters are kept.
        /// </summary>
        private string ParseCode(int offset)
        {
            byte[] codeBytes = new byte[8];
            System.Buffer.BlockCopy(data_, offset, codeBytes, 0, 8);
            string str = System.Text.Encoding.UTF8.GetString(codeBytes);
            int end = str.IndexOf('\0');
            if (end >= 0)
            {
                str = str.Remove(end);
            }

            return str;
        }

        /// <summary>
        /// Legacy layout from index 6: a flag byte, a 16-bit assertion code at 7, the count at 9,
        /// then 3-byte records (16-bit code plus 1-byte count) from 10.
        /// </summary>
        private ErrorCodesData ParseLegacy()
        {
            const int maxErrors = 16;

            ErrorCodesData info = new ErrorCodesData();
            int offset = 6;

            if (ToByte(offset) == 1)
            {
                info.asserted = true;
                info.assertionCode = ErrorCodeToString(ToUInt16(offset + 1, false));
            }
            else
            {
                info.asserted = false;
                info.assertionCode = null;
            }

            offset += 3;

            byte errorCount;
            errorCount = Math.Min(ToByte(offset), (byte)maxErrors);

            offset += 1;

            for (int i = 0; i < errorCount; i++)
            {
                ErrorRecord er = new ErrorRecord();

                er.code = ErrorCodeToString(ToUInt16(offset, false));
                offset += 2;

                er.numTimes = ToByte(offset);
                offset += 1;

                info.errorCodes.Add(er);
            }

            info.IsValid = true;
            return info;
        }

        /// <summary>
        /// Turns a numeric code into text. The last two decimal digits are the subcode, and the
        /// hundreds select a letter, with 1 meaning 'A'. For example, 1203 gives variant 12, letter
        /// 'L' and "L03", and 105 gives "A05". Codes below 100 have no letter, so 42 stays "42".
        /// </summary>
        private static string ErrorCodeToString(UInt16 error_code)
        {
            const int NUM_SUBCODES_PER_LETTER = 100;
            const char BASE_CHAR = 'A';

            int subcode = error_code % NUM_SUBCODES_PER_LETTER;

            char errorChar = BASE_CHAR;
            int variant = error_code / NUM_SUBCODES_PER_LETTER;
            String errorCodeString;
            if (variant > 0)
            {
                errorChar += (char)(variant - 1);
                errorCodeString = errorChar + subcode.ToString("00");
            }
            else
            {
                errorCodeString = subcode.ToString();
            }

            return errorCodeString;
        }
    }
}

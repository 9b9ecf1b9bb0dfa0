/*
 * Checks how CommandParamParser reads server command parameters. The tests cover which exception a
 * missing or refused value raises, that keys match case-insensitively, how picture parameters
 * combine with the defaults file, and how terminal command text splits into arguments. Cmd builds
 * each Command from alternating keys and values.
 */
using System;
using CloudProxyService.HdtWebStructures;
using CloudProxyService.Utilities;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using Xunit;

namespace HDT.Tests
{
    public class CommandParamParserTests
    {
        /// <summary>
        /// Takes keys and values in pairs; an odd count throws IndexOutOfRangeException on the
        /// missing value.
        /// </summary>
        private static Command Cmd(params string[] keyValues)
        {
            var cmd = new Command { name = "Test" };
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                cmd.AddParameter(keyValues[i], keyValues[i + 1]);
            }
            return cmd;
        }

        [Fact]
        public void MissingParametersThrowArgumentNull()
        {
            // An absent key gives ArgumentNullException. CloudJobTests sees the same case answered
            // with INVALID_PARAM.
            Assert.Throws<ArgumentNullException>(() => CommandParamParser.GetShotType(Cmd()));
            Assert.Throws<ArgumentNullException>(() => CommandParamParser.GetCameraId(Cmd()));
            Assert.Throws<ArgumentNullException>(() => CommandParamParser.GetLogFileParam(Cmd()));
            Assert.Throws<ArgumentNullException>(() => CommandParamParser.GetTerminalCmdArgs(Cmd()));
        }

        [Fact]
        public void OutOfRangeParametersThrow()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.GetShotType(Cmd("shotType", "2")));
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.GetCameraId(Cmd("sensorIndex", "9")));
            // A non-numeric value is reported as out of range too, not as a FormatException.
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.GetCameraId(Cmd("sensorIndex", "x")));
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.GetLogFileParam(Cmd("logFile", "2")));
            // Each picture case gives a valid sensorIndex, so only the one named field can be the
            // cause.
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.ParseSendPicParams(Cmd("sensorIndex", "0", "windowWidth", "2593")));
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.ParseSendPicParams(Cmd("sensorIndex", "0", "windowY", "2049")));
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.ParseSendPicParams(Cmd("sensorIndex", "0", "gain", "11")));
            Assert.Throws<ArgumentOutOfRangeException>(() => CommandParamParser.ParseSendPicParams(Cmd("sensorIndex", "0", "fullFrame", "2")));
        }

        [Fact]
        public void ValidParametersAreParsedCaseInsensitively()
        {
            Assert.Equal(1, CommandParamParser.GetShotType(Cmd("SHOTTYPE", "1")));
            Assert.Equal(CameraID.Ball1, CommandParamParser.GetCameraId(Cmd("sensorindex", "5")));
            // "39" is accepted while "2" is refused above, so logFile takes a set of values rather
            // than a contiguous range.
            Assert.Equal(MessageConstants.SPECIAL_LOG_FILE, CommandParamParser.GetLogFileParam(Cmd("logFile", "39")));
        }

        [Fact]
        public void PictureParametersStartFromTheDefaultsFile()
        {
            // Exposure is not given here, so it must match the first camera of the defaults file,
            // as checked below.
            CameraParametersHawk pic = CommandParamParser.ParseSendPicParams(
                Cmd("sensorIndex", "5", "windowWidth", "100", "windowHeight", "50", "subSample", "1", "blackSubtract", "0", "gain", "3"));

            Assert.Equal(CameraID.Ball1, pic.CameraID);
            Assert.Equal(GchStrobeType.Brd2Led1_HighAmp, pic.Strobe.HighRail);
            // With subSample 1, the 100 by 50 window gives a TrueSize of 50 by 25, half in each
            // direction.
            Assert.Equal(new System.Drawing.Size(50, 25), pic.TrueSize);
            Assert.False(pic.BlackSubtract);
            // Gain "3" maps to Gain_1_60.
            Assert.Equal(GchSensorAnalogGain.Gain_1_60, pic.Gain);
            Assert.Equal(TakePictureParametersHawk.GetDefaultPicParamsFromFile().CamParams[0].Exposure, pic.Exposure);
        }

        [Fact]
        public void TerminalCommandKeepsQuotedArgumentsWhole()
        {
            string[] args = CommandParamParser.GetTerminalCmdArgs(Cmd("terminalCmd", "set locale US \"America/New York\""));

            // The quotes stay on the grouped argument. The console prompt in ConsoleTests differs:
            // there the time zone reaches the device without its quotes.
            Assert.Equal(new[] { "set", "locale", "US", "\"America/New York\"" }, args);
        }
    }
}

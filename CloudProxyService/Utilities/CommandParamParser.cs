/*
 * Turns a Command's loosely typed string parameters into validated values: full picture settings,
 * a camera id, a shot type, terminal arguments and a log file selector. Every lookup goes through
 * TryGetParameter, which matches keys without regard to case and uses the first match in the list.
 * A missing required key raises ArgumentNullException named after that key. A value that is
 * present but unacceptable raises ArgumentOutOfRangeException, or the FormatException or
 * OverflowException thrown by int.Parse or byte.Parse, so callers must be ready to catch all of
 * them.
 */
using CloudProxyService.HdtWebStructures;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using HDTConsole;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace CloudProxyService.Utilities
{
    public static class CommandParamParser
    {
        /// <summary>
        /// Starts from the first parameter set in the defaults file, then overwrites only the
        /// fields whose keys are present. sensorIndex is required, through GetCameraId; every other
        /// key is optional.
        /// </summary>
        public static CameraParametersHawk ParseSendPicParams(Command cmd)
        {
            var pic = new CameraParametersHawk();
            try
            {
                // Any exception while loading the defaults is swallowed, and a new
                // CameraParametersHawk is used instead; the same happens when the list is empty,
                // because FirstOrDefault returns null and ?? keeps the new object.
                var default_params = TakePictureParametersHawk.GetDefaultPicParamsFromFile();
                pic = default_params.CamParams.FirstOrDefault() ?? pic;
            }
            catch { }
            pic.CameraID = GetCameraId(cmd);
            // val is shared by all the lookups below; it is only read after a lookup succeeds, so
            // a value left over from an earlier key is never applied.
            string val = "";
            // TopLeft is always assigned below, so when windowX or windowY is absent that
            // coordinate becomes 0, not the value from the defaults file.
            int x = 0, y = 0;

            if (TryGetParameter(cmd, CommandParams.windowX, ref val))
            {
                x = int.Parse(val);
                // A value equal to the maximum is accepted and only larger values are rejected;
                // for example, x = cameraMaxWidth passes, and cameraMaxWidth + 1 throws.
                if (x > Constants.cameraMaxWidth)
                {
                    throw new ArgumentOutOfRangeException(CommandParams.windowX);
                }
            }
            if (TryGetParameter(cmd, CommandParams.windowY, ref val))
            {
                y = int.Parse(val);
                if (y > Constants.cameraMaxHeight)
                {
                    throw new ArgumentOutOfRangeException(CommandParams.windowY);
                }
            }
            pic.Window.TopLeft = new Point(x, y);

            // Height is checked against the sensor maximum on its own, without adding the top-left
            // offset.
            if (TryGetParameter(cmd, CommandParams.windowHeight, ref val))
            {
                pic.Window.Height = int.Parse(val);
                if (pic.Window.Height > Constants.cameraMaxHeight)
                {
                    throw new ArgumentOutOfRangeException(CommandParams.windowHeight);
                }
            }
            if (TryGetParameter(cmd, CommandParams.windowWidth, ref val))
            {
                pic.Window.Width = int.Parse(val);
                if (pic.Window.Width > Constants.cameraMaxWidth)
                {
                    throw new ArgumentOutOfRangeException(CommandParams.windowWidth);
                }
            }

            if (TryGetParameter(cmd, CommandParams.strobeDelay, ref val))
            {
                pic.Strobe.Delay = int.Parse(val);
            }
            if (TryGetParameter(cmd, CommandParams.strobeTime, ref val))
            {
                pic.Strobe.Time = int.Parse(val);
            }
            if (TryGetParameter(cmd, CommandParams.strobeLowRail, ref val))
            {
                // The parsed byte is cast straight to GchStrobeType with no membership check,
                // unlike gain below.
                pic.Strobe.LowRail = (GchStrobeType)byte.Parse(val);
            }
            if(TryGetParameter(cmd, CommandParams.strobeHighRail, ref val))
            {
                pic.Strobe.HighRail = (GchStrobeType)byte.Parse(val);
            } 
            else
            {
                // With no highRail given, each of the four listed cameras gets a fixed high-amp
                // LED; any other camera id keeps the value from the defaults file.
                switch (pic.CameraID)
                {
                    case CameraID.Ball1:
                        pic.Strobe.HighRail = GchStrobeType.Brd2Led1_HighAmp;
                        break;
                    case CameraID.Ball2:
                        pic.Strobe.HighRail = GchStrobeType.Brd1Led1_HighAmp;
                        break;
                    case CameraID.Club1:
                        pic.Strobe.HighRail = GchStrobeType.Brd3Led2_HighAmp;
                        break;
                    case CameraID.Club2:
                        pic.Strobe.HighRail = GchStrobeType.Brd4Led2_HighAmp;
                        break;
                }
            }

            if (TryGetParameter(cmd, CommandParams.exposureDelay, ref val))
            {
                pic.ExposureDelay = int.Parse(val);
            }
            if (TryGetParameter(cmd, CommandParams.exposureValue, ref val))
            {
                pic.Exposure = int.Parse(val);
            }

            if (TryGetParameter(cmd, CommandParams.modulatedPairs, ref val))
            {
                pic.ModulatedPairs = byte.Parse(val);
            }

            // The number must equal a defined GchSensorAnalogGain value; for example, "3" is
            // accepted only if some member has the value 3.
            if (TryGetParameter(cmd, CommandParams.gain, ref val))
            {
                var gain_val = int.Parse(val);
                if (!Enum.IsDefined(typeof(GchSensorAnalogGain), gain_val))
                {
                    throw new ArgumentOutOfRangeException(CommandParams.gain);
                }
                pic.Gain = (GchSensorAnalogGain)gain_val;
            }

            // This flag and the three after it accept only "0" (false) or "1" (true); "2" throws
            // ArgumentOutOfRangeException, and "yes" throws FormatException from int.Parse.
            if (TryGetParameter(cmd, CommandParams.fullFrame, ref val))
            {
                int ff = int.Parse(val);
                if (ff == 0 || ff == 1)
                {
                    pic.FullFrame = ff == 1;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(CommandParams.fullFrame);
                }
            }
            if (TryGetParameter(cmd, CommandParams.decimate, ref val))
            {
                int dec = int.Parse(val);
                if (dec == 0 || dec == 1)
                {
                    pic.Decimate = dec == 1;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(CommandParams.decimate);
                }
            }
            if (TryGetParameter(cmd, CommandParams.subSample, ref val))
            {
                int ss = int.Parse(val);
                if (ss == 0 || ss == 1)
                {
                    pic.SubSample = ss == 1;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(CommandParams.subSample);
                }
            }
            if (TryGetParameter(cmd, CommandParams.blackSubtract, ref val))
            {
                int bs = int.Parse(val);
                if (bs == 0 || bs == 1)
                {
                    pic.BlackSubtract = bs == 1;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(CommandParams.blackSubtract);
                }
            }
            return pic;
        }

        /// <summary>
        /// Reads the required sensorIndex. TryParse is used, so "abc" gives
        /// ArgumentOutOfRangeException rather than FormatException, as does a number that matches
        /// no CameraID value.
        /// </summary>
        public static CameraID GetCameraId(Command cmd)
        {
            string index = "";
            if (!TryGetParameter(cmd, CommandParams.sensorIndex, ref index))
            {
                throw new ArgumentNullException(CommandParams.sensorIndex);
            }
            if (!Int32.TryParse(index, out var index_int) || !Enum.IsDefined(typeof(CameraID), index_int))
            {
                throw new ArgumentOutOfRangeException(CommandParams.sensorIndex);
            }
            return (CameraID)index_int;
        }

        /// <summary>
        /// Accepts only the ball or club shot type constant; "300" fails Byte.TryParse and is
        /// reported as out of range.
        /// </summary>
        public static byte GetShotType(Command cmd)
        {
            string shotStr = "";
            if (!TryGetParameter(cmd, CommandParams.shotType, ref shotStr))
            {
                throw new ArgumentNullException(CommandParams.shotType);
            }
            if (!Byte.TryParse(shotStr, out var retval) || (retval != MessageConstants.SHOT_TYPE_BALL && retval != MessageConstants.SHOT_TYPE_CLUB))
            {
                throw new ArgumentOutOfRangeException(CommandParams.shotType);
            }
            return retval;
        }

        /// <summary>
        /// Splits the terminal command text into arguments; each regex match, taken in order,
        /// becomes one array element.
        /// </summary>
        public static string[] GetTerminalCmdArgs(Command cmd)
        {
            string cmdStr = "";
            if (!TryGetParameter(cmd, CommandParams.terminalCmd, ref cmdStr))
            {
                throw new ArgumentNullException(CommandParams.terminalCmd);
            }
            return (from Match x in ConsoleArgProcessor.InteractiveArgsRegex.Matches(cmdStr)
                    select x.Value).ToArray();
        }

        /// <summary>
        /// Accepts exactly three selectors: the HDT log, the device's current log constant and the
        /// scan log; any other byte, or text that is not a byte, is out of range.
        /// </summary>
        public static byte GetLogFileParam(Command cmd)
        {
            var param = "";
            if (!TryGetParameter(cmd, CommandParams.logFile, ref param))
            {
                throw new ArgumentNullException(CommandParams.logFile);
            }
            if (!Byte.TryParse(param, out var retval) || (retval != (byte)LogfileType.HdtLogFile && retval != MessageConstants.CURRENT_LOG_FILE && retval != (byte)LogfileType.ScanLogFile))
            {
                throw new ArgumentOutOfRangeException(CommandParams.logFile);
            }
            return retval;
        }

        //helper function to check command params
        private static bool TryGetParameter(Command cmd, string input_key, ref string value)
        {
            // Both sides are upper-cased with the invariant culture, so "GAIN", "Gain" and "gain"
            // all match the gain key.
            Func<string, bool > keysPredicate = k =>
            {
                return k.ToUpperInvariant() == input_key.ToUpperInvariant();
            };
            Func<IDictionary<string, string>, bool> dictPredicate = x =>
            {
                return x.Keys.Any(keysPredicate);
            };
            // A null command or a null parameter list makes the comparison null rather than true,
            // so the method returns false instead of throwing.
            if (cmd?.parameters?.Any(dictPredicate) == true)
            {
                // The first dictionary containing a matching key wins, and within it the first
                // matching key is used, so later duplicates are ignored.
                IDictionary<string, string> dict = cmd.parameters.FirstOrDefault(dictPredicate);
                var k = dict.Keys.FirstOrDefault(keysPredicate);
                // value is changed only on success; when false is returned, the caller's string
                // keeps whatever it held before.
                value = dict[k];
                return true;
            }
            return false;
        }
    }
}

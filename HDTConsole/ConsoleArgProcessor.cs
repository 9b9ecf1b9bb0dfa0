/*
 * Maps each console command name to a handler built from a Func<object> that calls the device
 * proxy, then runs one command line through that table. ProcessArgs looks up args[0]; the handler
 * checks the connection unless the command is marked as not needing one, runs the function, turns
 * the result into text with Describe and judges it with Succeeded. Bad or missing arguments
 * surface as ArgumentException, FormatException or OverflowException and become a usage line;
 * other exceptions become a failure message. Each instance holds one argument array, so a new
 * processor is made per line while the proxy is shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using DeviceInterfaceLib;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;

namespace HDTConsole
{
    /// <summary>
    /// Runs one command line (command and its arguments) against the device proxy.
    /// </summary>
    public class ConsoleArgProcessor
    {
        /// <summary>
        /// Splits an interactive line into arguments; a quoted argument stays whole.
        /// </summary>
        public static readonly Regex InteractiveArgsRegex = new Regex("\"[^\"]*\"|[^\\s\"]+");

        private readonly string[] args_;
        private readonly PribevioDeviceProxy proxy_;
        private readonly bool saveFiles_;
        /// <summary>
        /// Lookup ignores case, so HELP and Help find the same handler; adding a name again
        /// replaces the earlier handler.
        /// </summary>
        private readonly Dictionary<string, ConsoleArgHandler> handlers_ = new Dictionary<string, ConsoleArgHandler>(StringComparer.OrdinalIgnoreCase);

        /// <param name="saveFiles">whether files received from the device are written to the current folder</param>
        public ConsoleArgProcessor(string[] args, PribevioDeviceProxy proxy, bool saveFiles)
        {
            // Quotes are trimmed because InteractiveArgsRegex keeps them on a quoted match, e.g.
            // "my net" becomes my net; only quotes at either end are removed.
            args_ = args.Select(a => a.Trim('"')).ToArray();
            proxy_ = proxy;
            saveFiles_ = saveFiles;

            // The lambda reads handlers_ when it runs, not when added, so help also lists the
            // commands added after it. The last argument false lets help, list and connect run
            // with no device connected.
            Add("help", "help: lists the commands", () => string.Join("\n", handlers_.Values.Select(h => h.Help)), false);
            Add("list", "list: finds the devices on USB and on the HDT_DEVICE_HOSTS endpoints", () => string.Join("\n", Devices()), false);
            Add("connect", "connect [serial]: connects to the device with that serial, or the first found", Connect, false);
            Add("disconnect", "disconnect: disconnects the device", () => { proxy_.Disconnect(); return "Disconnected"; });
            // Both answers are strings, so Succeeded counts Not connected as success too.
            Add("isconnected", "isconnected: tells whether a device is connected", () => proxy_.IsDeviceConnected() ? "Connected to " + proxy_.DeviceInfo.Serial : "Not connected", false);
            // A null or non-VersionData answer becomes null, which Describe shows as no answer and
            // Succeeded counts as failure.
            Add("version", "version: firmware versions", () => proxy_.GetVersionInfo() is VersionData v ? $"{v} DSP {v.DspVersion} Radio {v.RadioVersion} FPGA {v.FpgaVersion}" : null);
            Add("isdev", "isdev: whether this is a development device", () => proxy_.IsDev()?.ToString());
            Add("wifistatus", "wifistatus: Wi-Fi channel and IP address", () => proxy_.GetWifiStatus());
            Add("docket", "docket: the device's docket", () => proxy_.GetDocket());
            Add("usage", "usage: flash and shot counters", () => proxy_.GetUsage());
            Add("connections", "connections: open connections per port", () => proxy_.GetOpenConnections());
            Add("trackerstatus", "trackerstatus: tracker and DSP status", () => proxy_.GetTrackerStatus());
            Add("trackmode", "trackmode: current, enabled and supported games", () => proxy_.GetTrackMode());
            Add("get", "get <club|putting|alignment|apipa|boot|dhcp|radio|sleep|widespin|keyboard|handedness|logmode>: reads a mode", GetMode);
            Add("set", "set <club|putting|alignment|apipa|boot|dhcp|radio|sleep|widespin|keyboard> <on|off>, set handedness <right|left>, set logmode <1-3>, set wifichannel <n>, set locale <country> <timezone>, set autoshotsave <on|off>: sets a mode", SetMode);
            // int.MinValue from GetTemperature is taken as no reading and becomes null.
            Add("temperature", "temperature: temperature in degrees C", () => proxy_.GetTemperature() is int t && t != int.MinValue ? t + " C" : null);
            Add("accel", "accel: accelerometer", () => proxy_.GetAccelData());
            Add("altimeter", "altimeter: altimeter", () => proxy_.GetAltData());
            Add("battery", "battery: battery information", () => proxy_.GetBatteryInfo());
            Add("batteryreset", "batteryreset: resets the battery gauge", () => proxy_.GetBatteryResetInfo());
            Add("ledcal", "ledcal: LED calibration data", () => proxy_.GetLedCalData());
            Add("errorcodes", "errorcodes: assertion and error codes", () => proxy_.GetErrorCodes());
            Add("wifi", "wifi <enable|disable|reset|info>, wifi set <ssid> <psk>, wifi forget <ssid>: Wi-Fi configuration", Wifi);
            // A missing or unknown word throws ArgumentException, which ProcessArgs turns into the
            // usage line.
            Add("bluetooth", "bluetooth <enable|disable>: Bluetooth configuration", () => Arg(1).ToLowerInvariant() switch
            {
                "enable" => proxy_.EnableBluetooth(),
                "disable" => proxy_.DisableBluetooth(),
                _ => throw new ArgumentException("expected enable or disable")
            });
            Add("ping", "ping <bytes> <count>: sends count pings of that many bytes", () => proxy_.VariablePing(IntArg(1), IntArg(2)));
            Add("pingdsp", "pingdsp: pings the DSP", () => proxy_.PingDsp());
            Add("pingfpga", "pingfpga: pings the FPGA", () => proxy_.PingFpga());
            Add("log", "log [file number, default 1]: gets a log file from the device", GetLog);
            Add("saveshot", "saveshot <ball|club>: saves the last shot", SaveShot);
            Add("picture", "picture <camera> [width height]: takes and gets a picture", Picture);
            Add("fetch", "fetch: fetches the stored picture files", Fetch);
            Add("firmware", "firmware <file> [tiva|dsp|boot|radio]: upgrades the firmware", Firmware);
            Add("validate", "validate: validates the device", () => proxy_.Validate());
            Add("reset", "reset: reboots the device", () => proxy_.ResetGcq());
            Add("raw", "raw <message id hex> [payload hex]: sends a message and shows the answer", Raw);
            Add("assertions", "assertions: the assertions the device sent", () => proxy_.GetDeviceAssertions());
        }

        /// <summary>
        /// Runs the command; an unknown command, a bad argument or no device gives a message and false.
        /// </summary>
        public bool ProcessArgs(out string output, bool printOutput)
        {
            bool success = false;
            // With no arguments FirstOrDefault gives null and the command shows as ''.
            if (args_.Length == 0 || !handlers_.TryGetValue(args_[0], out var handler))
            {
                output = $"Unknown command '{args_.FirstOrDefault()}', type help for the commands";
            }
            else
            {
                try
                {
                    success = handler.Handle(out output);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    output = $"Missing or bad argument: {e.Message}\nUsage: {handler.Help}";
                }
                catch (Exception e)
                {
                    // Blocking .Result calls wrap failures in AggregateException; only one level
                    // of InnerException is unwrapped for the message.
                    output = "Failed: " + (e.InnerException ?? e).Message;
                }
            }
            if (printOutput)
            {
                Console.WriteLine(output);
            }
            return success;
        }

        private void Add(string name, string help, Func<object> run, bool needsDevice = true)
        {
            // The connection check runs each time the command runs, before run(), so a command
            // that needs a device stops with No device connected and never calls run when none is
            // connected.
            handlers_[name] = new ConsoleArgHandler((out string output) =>
            {
                if (needsDevice && !proxy_.IsDeviceConnected())
                {
                    output = "No device connected";
                    return false;
                }
                object result = run();
                output = Describe(result);
                return Succeeded(result);
            }, help);
        }

        private static string Describe(object result)
        {
            switch (result)
            {
                case null: return "No answer from the device";
                case bool b: return b ? "OK" : "Failed";
                case string s: return s;
                case IDictionary<string, string> d: return string.Join("\n", d.Select(kv => kv.Key + ": " + kv.Value));
                case IEnumerable e: return string.Join("\n", e.Cast<object>()) is string list && list.Length > 0 ? list : "None";
            }
            string text = result.ToString();
            return text == result.GetType().ToString() ? JsonSerializer.Serialize(result, result.GetType()) : text;
        }

        /// <summary>
        /// A result fails when it is null, false, a DeviceValidationStatus other than Successful, a
        /// ResponseCode other than OK, or has a public property that is a ResponseCode other than
        /// OK or an IsValid, is_valid or IsDataValid that is false; anything else, strings
        /// included, succeeds.
        /// </summary>
        private static bool Succeeded(object result)
        {
            if (result == null || result is false
                || result is DeviceValidationStatus status && status != DeviceValidationStatus.Successful)
            {
                return false;
            }
            // Indexers are skipped because GetValue without index arguments throws on them, as on
            // a List's Item.
            foreach (var property in result.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
            {
                object value = property.GetValue(result);
                if (value is ResponseCode code && code != ResponseCode.OK
                    || property.Name.Replace("_", "").Equals("IsValid", StringComparison.OrdinalIgnoreCase) && value is false
                    || property.Name == "IsDataValid" && value is false)
                {
                    return false;
                }
            }
            return !(result is ResponseCode rc) || rc == ResponseCode.OK;
        }

        private string Arg(int index)
        {
            // The message names the index, e.g. argument 2 is missing, and ProcessArgs adds the
            // usage line.
            return index < args_.Length ? args_[index] : throw new ArgumentException($"argument {index} is missing");
        }

        private int IntArg(int index) { return int.Parse(Arg(index)); }

        /// <summary>
        /// Accepts on, 1 or true and off, 0 or false, in any case.
        /// </summary>
        private bool OnOffArg(int index)
        {
            return Arg(index).ToLowerInvariant() switch
            {
                "on" or "1" or "true" => true,
                "off" or "0" or "false" => false,
                _ => throw new ArgumentException($"expected on or off, got '{Arg(index)}'")
            };
        }

        /// <summary>
        /// null passes through so an unanswered query is shown and judged as no answer.
        /// </summary>
        private static string OnOff(bool? mode)
        {
            return mode == null ? null : mode.Value ? "on" : "off";
        }

        private IEnumerable<string> Devices()
        {
            // Blocks on the async listing; each device becomes one line of name, serial, model and
            // connection type.
            return proxy_.ListAvailableDevicesAsync().Result.Select(d => $"{d.Name} {d.Serial} {d.Model} {d.ConnectionType}");
        }

        private object Connect()
        {
            var devices = proxy_.ListAvailableDevicesAsync().Result;
            // The serial must match exactly, case included; with no serial the first listed device
            // is chosen.
            DeviceInfo device = args_.Length > 1 ? devices.FirstOrDefault(d => d.Serial == args_[1]) : devices.FirstOrDefault();
            if (device == null)
            {
                return "No device found";
            }
            // The cast to object lets the conditional mix a string with false; a failed connect
            // prints Failed.
            return proxy_.Connect(device) ? $"Connected to {device.Name} {device.Serial} ({device.ConnectionType})" : (object)false;
        }

        private object GetMode()
        {
            return Arg(1).ToLowerInvariant() switch
            {
                "club" => OnOff(proxy_.GetClubMode()),
                "putting" => OnOff(proxy_.GetPuttingModeEnabled()),
                "alignment" => OnOff(proxy_.GetAlignmentStickMode()),
                "apipa" => OnOff(proxy_.GetApipaMode()),
                "boot" => proxy_.GetBootMode() is bool b ? (b ? "immediate" : "push button") : null,
                "dhcp" => OnOff(proxy_.GetDhcpMonitor()),
                "radio" => OnOff(proxy_.GetRadioMode()),
                "sleep" => OnOff(proxy_.GetSleepMode()),
                "widespin" => OnOff(proxy_.GetWideSpinMode()),
                "keyboard" => proxy_.GetKeyboardMode(),
                "handedness" => proxy_.IsRightHanded() is bool r ? (r ? "right" : "left") : null,
                "logmode" => proxy_.GetLogMode() is LogMode m && m != LogMode.LOG_MODE_INVALID ? m.ToString() : null,
                _ => throw new ArgumentException($"unknown mode '{Arg(1)}'")
            };
        }

        private object SetMode()
        {
            return Arg(1).ToLowerInvariant() switch
            {
                "club" => proxy_.SetClubMode(OnOffArg(2)),
                "putting" => proxy_.SetPuttMode(OnOffArg(2)),
                "alignment" => proxy_.SetAlignmentStickMode(OnOffArg(2)),
                "apipa" => proxy_.SetApipaMode(OnOffArg(2)),
                "boot" => proxy_.SetBootMode(OnOffArg(2)),
                "dhcp" => proxy_.SetDhcpMonitorMode(OnOffArg(2)),
                "radio" => proxy_.SetRadioMode(OnOffArg(2)),
                "sleep" => proxy_.SetSleepMode(OnOffArg(2)),
                "widespin" => proxy_.SetWideSpin(OnOffArg(2)),
                "keyboard" => proxy_.SetKeyboardLock(OnOffArg(2)),
                "handedness" => proxy_.SetHandedness(Arg(2).ToLowerInvariant() switch
                {
                    "right" => MessageConstants.HAND_RIGHT,
                    "left" => MessageConstants.HAND_LEFT,
                    _ => throw new ArgumentException("expected right or left")
                }),
                "logmode" => Enum.IsDefined((LogMode)IntArg(2)) && IntArg(2) > 0 ? proxy_.SetLogMode((LogMode)IntArg(2)) : throw new ArgumentException("expected 1, 2 or 3"),
                "wifichannel" => proxy_.SetWifiChannel(byte.Parse(Arg(2))),
                "locale" => proxy_.SetDeviceLocale(Arg(2), Arg(3)),
                "autoshotsave" => SetAutoShotSave(OnOffArg(2)),
                _ => throw new ArgumentException($"unknown mode '{Arg(1)}'")
            };
        }

        /// <summary>
        /// Reports Sent without reading any answer from the device.
        /// </summary>
        private string SetAutoShotSave(bool enable)
        {
            proxy_.SetAutoShotSaveMode(enable);
            return "Sent";
        }

        private object Wifi()
        {
            return Arg(1).ToLowerInvariant() switch
            {
                "enable" => proxy_.EnableWifi(),
                "disable" => proxy_.DisableWifi(),
                "set" => proxy_.SetWifi(Arg(2), Arg(3)),
                "forget" => proxy_.ForgetWifi(Arg(2)),
                "reset" => proxy_.ResetWifi(),
                "info" => proxy_.GetWifiInfo() is var info && info.Count > 0 ? info : null,
                _ => throw new ArgumentException($"unknown wifi action '{Arg(1)}'")
            };
        }

        /// <summary>
        /// Writes only when saving is on and data exists, and returns the text appended to the
        /// command's output. Path.GetFileName drops any folder part, so logs/a.log is written as
        /// a.log in the current folder; an existing file is overwritten.
        /// </summary>
        private string Save(string fileName, byte[] data)
        {
            if (!saveFiles_ || data == null)
            {
                return "";
            }
            File.WriteAllBytes(Path.GetFileName(fileName), data);
            return ", saved to " + Path.GetFullPath(Path.GetFileName(fileName));
        }

        private object GetLog()
        {
            // Without a file number the current log file is read; numbers above 255 throw
            // OverflowException.
            byte file = args_.Length > 1 ? byte.Parse(Arg(1)) : (byte)MessageConstants.CURRENT_LOG_FILE;
            // Logging is turned off for the transfer, and the mode EnsureLogDisabled returned is
            // put back afterwards.
            LogMode oldMode = proxy_.EnsureLogDisabled();
            LogFileData log = proxy_.GetLogFileAsync(file).Result;
            proxy_.RestoreLogMode(oldMode);
            // An invalid log returns its status, which Describe prints and Succeeded judges.
            return log.is_valid ? $"{log.file_name}: {log.log_file.Length} bytes{Save(log.file_name, log.log_file)}" : (object)log.status;
        }

        private object SaveShot()
        {
            byte shotType = Arg(1).ToLowerInvariant() switch
            {
                "ball" => MessageConstants.SHOT_TYPE_BALL,
                "club" => MessageConstants.SHOT_TYPE_CLUB,
                _ => throw new ArgumentException("expected ball or club")
            };
            SaveShotData shot = proxy_.SaveLastShotAsync(shotType).Result;
            return shot.status == ResponseCode.OK
                ? $"Shot saved: {shot.data?.Length} bytes{Save(DateTime.Now.ToString("ddHHmmss") + shot.fileExt, shot.data)}"
                : (object)shot.status;
        }

        private static CameraID CameraArg(string arg)
        {
            // A number is taken as a CameraID when that value is defined; otherwise the text goes
            // to Enum.Parse, which accepts a member name in any case.
            return int.TryParse(arg, out int id) && Enum.IsDefined((CameraID)id) ? (CameraID)id : Enum.Parse<CameraID>(arg, true);
        }

        private object Picture()
        {
            // Defaults are reread from the JSON file on every call, and only the first camera
            // entry is changed.
            var picParams = TakePictureParametersHawk.GetDefaultPicParamsFromFile();
            var cam = picParams.CamParams[0];
            cam.CameraID = CameraArg(Arg(1));
            if (args_.Length > 2)
            {
                // A width without a height throws for the missing argument 3; both are capped at
                // the camera maximum, so a width above cameraMaxWidth becomes cameraMaxWidth.
                cam.Window.Width = Math.Min(IntArg(2), Constants.cameraMaxWidth);
                cam.Window.Height = Math.Min(IntArg(3), Constants.cameraMaxHeight);
            }
            // Model FF100 is sent plain TakePictureParameters built from the first entry's camera,
            // window and exposure; other models get the whole Hawk parameter set.
            var pictures = proxy_.DeviceInfo.Model == "FF100"
                ? proxy_.GetPictureAsync(new TakePictureParameters { CamParams = { new CameraParameters { CameraID = cam.CameraID, Window = cam.Window,
                    Exposure = new Exposure { Time = cam.Exposure, Delay = cam.ExposureDelay } } } }).Result
                : proxy_.GetPictureAsync(picParams).Result;
            // Each picture is turned into a BMP before it is described, so its name ends in .BMP
            // and the saved bytes are the BMP. ToList runs the conversions and saves at once; no
            // pictures gives null.
            return pictures.Select(p =>
            {
                p.PictureDataTransformBmp();
                return $"{p.fileName}: {p.width}x{p.height}, {p.status}{Save(p.fileName, p.data)}";
            }).ToList() is var lines && lines.Count > 0 ? lines : null;
        }

        private object Fetch()
        {
            var files = new List<string>();
            // The callback runs for each fetched file and saves its bytes without BMP conversion;
            // a negative count is shown as no answer.
            int count = proxy_.FetchPicturesAsync(TakePictureParametersHawk.GetDefaultPicParamsFromFile(),
                p => files.Add($"{p.fileName}: {p.data.Length} bytes{Save(p.fileName, p.data)}")).Result;
            return count < 0 ? null : $"{count} file(s)\n" + string.Join("\n", files);
        }

        private object Firmware()
        {
            // Without a third argument the file is sent as Tiva firmware.
            FirmwareFileTypes type = (args_.Length > 2 ? Arg(2).ToLowerInvariant() : "tiva") switch
            {
                "tiva" => FirmwareFileTypes.FILE_TYPE_TIVA_FW,
                "dsp" => FirmwareFileTypes.FILE_TYPE_DSP_FW,
                "boot" => FirmwareFileTypes.FILE_TYPE_BOOT_FW,
                "radio" => FirmwareFileTypes.FILE_TYPE_RADIO_FW,
                _ => throw new ArgumentException("expected tiva, dsp, boot or radio")
            };
            return proxy_.SendNewFwFile(File.ReadAllBytes(Arg(1)), type, 10);
        }

        private object Raw()
        {
            // FromHexString needs an even number of hex digits, otherwise FormatException gives
            // the usage line.
            byte[] payload = args_.Length > 2 ? Convert.FromHexString(Arg(2)) : new byte[0];
            var message = new Message();
            // The id is read as hex, e.g. 0202 gives 0x0202; the payload is copied in just after
            // the header, whose size was set from the payload length.
            message.Initialize(Convert.ToUInt16(Arg(1), 16), (uint)payload.Length);
            payload.CopyTo(message.Data(), Message.HeaderSize);
            Message answer = proxy_.SendMessage(message);
            // The answer prints as its type in 4 hex digits, then its payload in hex, read from
            // after the header for the size the header gives.
            return answer == null ? null : $"0x{answer.Type():X4}: {Convert.ToHexString(answer.Data(), Message.HeaderSize, (int)answer.SizeFromHeader())}";
        }
    }
}

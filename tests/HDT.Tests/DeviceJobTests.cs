/*
 * Exercises each device job through the console command that runs it, using DeviceFixture.Run
 * against a HawkStandIn. The tests check both the printed text and the state the HawkStandIn
 * records. Some tests call PribevioDeviceProxy or the message classes directly where console
 * output would hide the detail, as for log-mode restore, picture bytes and reply parsing. Adding a
 * message type to Unanswered makes the HawkStandIn ignore it, which is how time-outs and failure
 * paths are reached.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DeviceInterfaceLib;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;
using Xunit;

namespace HDT.Tests
{
    /// <summary>
    /// The device jobs, each run as its console command against the device stand-in.
    /// </summary>
    public class DeviceJobTests
    {
        [Fact]
        public void FindsTheDeviceOnTheConfiguredEndpoint()
        {
            using var f = new DeviceFixture(connect: false);
            Assert.Equal("GCHawk H1234567 GCH100 Ethernet", f.Run("list"));
        }

        [Fact]
        public void ConnectsAndDisconnects()
        {
            using var f = new DeviceFixture(connect: false);
            // Before connect, a device command fails rather than throwing.
            f.Run("version", expectSuccess: false);
            Assert.StartsWith("Connected to GCHawk H1234567", f.Run("connect H1234567"));
            Assert.Equal("Connected to H1234567", f.Run("isconnected"));
            f.Run("disconnect");
            Assert.Equal("Not connected", f.Run("isconnected"));
            // An unknown serial is not a command failure: the command succeeds and prints "No
            // device found".
            Assert.Equal("No device found", f.Run("connect X0000000"));
        }

        [Fact]
        public void ReadsDeviceInformation()
        {
            using var f = new DeviceFixture();
            Assert.StartsWith("3.0.5.0 DSP", f.Run("version"));
            Assert.Equal("False", f.Run("isdev"));
            Assert.Contains("Channel: 6", f.Run("wifistatus"));
            Assert.Contains("\"offlineDays\":30", f.Run("docket"));
            Assert.Contains("Total shots: 1234", f.Run("usage"));
            Assert.Contains("connections available", f.Run("connections"));
            Assert.Contains("started True", f.Run("trackerstatus"));
            Assert.Contains("Enabled: Golf, Soccer", f.Run("trackmode"));
        }

        [Fact]
        public void ReadsModes()
        {
            using var f = new DeviceFixture();
            // Set on the HawkStandIn directly, so "get club" reads a value the proxy did not
            // write.
            f.Device.ClubMode = true;
            Assert.Equal("on", f.Run("get club"));
            Assert.Equal("off", f.Run("get putting"));
            Assert.Equal("on", f.Run("get radio"));
            Assert.Equal("LOG_MODE_ERROR_ONLY", f.Run("get logmode"));
            Assert.Contains("currently unlocked", f.Run("get keyboard"));
            // Sleep is not supported for this model, and the command reports that as a failure.
            Assert.Contains("not supported for the GCHawk", f.Run("get sleep", expectSuccess: false));
        }

        [Fact]
        public void SetModesAreReadBack()
        {
            using var f = new DeviceFixture();
            foreach (var mode in new[] { "club", "putting", "alignment", "apipa", "dhcp", "radio", "widespin", "keyboard" })
            {
                // Each mode is flipped from whatever it reads now, so the test does not depend on
                // the HawkStandIn's starting values.
                string value = f.Run("get " + mode) == "on" ? "off" : "on";
                f.Run($"set {mode} {value}");
                // keyboard answers with a sentence instead of on or off. For example, setting "on"
                // reads back "Keyboard is currently locked, Keyboard lock is set.".
                Assert.Equal(mode == "keyboard" ? "Keyboard is currently " + (value == "on" ? "locked" : "unlocked") + ", Keyboard lock is set." : value, f.Run("get " + mode));
            }
            f.Run("set wifichannel 11");
            Assert.Contains("Channel: 11", f.Run("wifistatus"));
            f.Run("set locale US America/Denver");
            Assert.Equal(("US", "America/Denver"), (f.Device.Country, f.Device.TimeZone));
            // Log mode 3 reads back as LOG_MODE_ALL.
            f.Run("set logmode 3");
            Assert.Equal("LOG_MODE_ALL", f.Run("get logmode"));
            // handedness and autoshotsave have no get, so these two are only checked to succeed.
            Assert.Equal("OK", f.Run("set handedness left"));
            f.Run("set autoshotsave on");
        }

        [Fact]
        public void ReadsSensors()
        {
            using var f = new DeviceFixture();
            Assert.Equal("35 C", f.Run("temperature"));
            Assert.Contains("Altitude: 4350 ft.", f.Run("altimeter"));
            Assert.Contains("CHARGE_PCT:87", f.Run("battery"));
            Assert.Equal("Battery Status: OK\n", f.Run("batteryreset"));
            Assert.Contains("Left Low Rail Calibration", f.Run("ledcal"));
            Assert.Equal("Not Asserted, E101:2, W203:1", f.Run("errorcodes"));
            Assert.Contains("not supported for the GCHawk", f.Run("accel", expectSuccess: false));
        }

        [Fact]
        public void ConfiguresWifiAndBluetoothOverTheEncryptedChannel()
        {
            using var f = new DeviceFixture();
            // The quotes keep the passphrase and its space as one argument, and the HawkStandIn
            // stores it without them.
            Assert.Equal("OK", f.Run("wifi set Home \"my secret\""));
            Assert.Equal("my secret", f.Device.WifiNetworks["Home"]);
            Assert.Contains("ssid: Home", f.Run("wifi info"));
            Assert.Equal("OK", f.Run("wifi forget Home"));
            Assert.Empty(f.Device.WifiNetworks);
            Assert.Equal("OK", f.Run("wifi disable"));
            Assert.False(f.Device.WifiEnabled);
            Assert.Equal("OK", f.Run("bluetooth disable"));
            Assert.False(f.Device.BluetoothEnabled);
        }

        [Fact]
        public void Pings()
        {
            using var f = new DeviceFixture();
            // "ping 100 3" sends three pings; the summary counts those sent and those that failed.
            Assert.Equal("OK: sent 3 of 3, failed 0", f.Run("ping 100 3"));
            Assert.Equal("OK", f.Run("pingdsp"));
            Assert.Equal("OK", f.Run("pingfpga"));

            var watch = Stopwatch.StartNew();
            Assert.True(f.ConnectedDevice.Ping());
            // An answered ping must return as soon as the reply arrives, not after its time-out.
            Assert.True(watch.ElapsedMilliseconds < 2000, "the ping waited for its time-out");
            f.Device.Unanswered.Add((ushort)MessageType.PING_REQ);
            // With PING_REQ unanswered, Ping returns false.
            Assert.False(f.ConnectedDevice.Ping());
        }

        /// <summary>
        /// Builds the raw bytes of a reply. The header is set for the type and the joined payload
        /// length, and the payload is copied in right after Message.HeaderSize.
        /// </summary>
        private static byte[] Reply(MessageType type, params byte[][] parts)
        {
            byte[] payload = parts.SelectMany(p => p).ToArray();
            var reply = new Message();
            reply.Initialize((ushort)type, (uint)payload.Length);
            payload.CopyTo(reply.Data(), Message.HeaderSize);
            return reply.Data();
        }

        [Fact]
        public void ShortRepliesAreReadAsFarAsTheyGo()
        {
            // A picture reply whose payload is one byte leaves the status at ERR_DEFAULT rather
            // than throwing.
            Assert.Equal(PictureData.PicStatus.ERR_DEFAULT, new GetPictureResponse(Reply(MessageType.GET_PICTURE_RSP, new byte[1])).GetData().status);

            byte[] text = System.Text.Encoding.UTF8.GetBytes("ten bytes!");
            // The reply claims 100 bytes of log but carries only the ten of "ten bytes!". These
            // follow the status byte, the length and an empty file name, and the parser keeps what
            // is there.
            LogFileData log = new GetLogFileResponse(Reply(MessageType.GET_LOG_FILE_RSP,
                new[] { (byte)ResponseCode.OK }, BitConverter.GetBytes(100u), new byte[MessageConstants.FILE_NAME_LEN], text)).GetLogFile();
            Assert.Equal(text, log.log_file);

            // One mode byte and two uint masks; the expected text below lists three supported and
            // two enabled modes.
            TrackingStatus modes = new GetTrackModeResponse(Reply(MessageType.GET_TRACK_MODE_RSP,
                new[] { (byte)TrackingMode.Golf }, BitConverter.GetBytes(7u), BitConverter.GetBytes(3u))).TrackingStatus;
            Assert.Equal("Current: Golf\nEnabled: Golf, Soccer\nSupported: Golf, Soccer, BiDirectionalSoccer", modes.ToString());
        }

        [Fact]
        public void GetsTheLogFileAndRestoresTheLogMode()
        {
            using var f = new DeviceFixture();
            f.Device.LogMode = (byte)LogMode.LOG_MODE_ALL;
            // EnsureLogDisabled switches logging off and returns the earlier mode, which
            // RestoreLogMode puts back after the transfer.
            LogMode before = f.Proxy.EnsureLogDisabled();
            Assert.Equal((byte)LogMode.LOG_MODE_DISABLED, f.Device.LogMode);
            LogFileData log = f.Proxy.GetLogFileAsync(MessageConstants.CURRENT_LOG_FILE).Result;
            f.Proxy.RestoreLogMode(before);

            Assert.Equal("line one\nline two\n", System.Text.Encoding.UTF8.GetString(log.log_file));
            Assert.Equal((byte)LogMode.LOG_MODE_ALL, f.Device.LogMode);
            // "line one\nline two\n" is 8 + 1 + 8 + 1 = 18 bytes, the size the log command prints.
            Assert.EndsWith(": 18 bytes", f.Run("log"));
            // Asking for log file 5 gets NO_FILE and the command fails.
            Assert.Equal("NO_FILE", f.Run("log 5", expectSuccess: false));
        }

        [Fact]
        public void SavesTheLastShot()
        {
            using var f = new DeviceFixture();
            // SHOT_TYPE_CLUB saves with the ".CLUB" extension, while the ball type uses ".BALL",
            // as CloudJobTests shows.
            SaveShotData club = f.Proxy.SaveLastShotAsync(MessageConstants.SHOT_TYPE_CLUB).Result;
            Assert.Equal((ResponseCode.OK, ".CLUB"), (club.status, club.fileExt));
            Assert.NotEmpty(club.data);
            Assert.StartsWith("Shot saved:", f.Run("saveshot ball"));
        }

        [Fact]
        public void TakesAndFetchesPictures()
        {
            using var f = new DeviceFixture();
            var picParams = TakePictureParametersHawk.GetDefaultPicParamsFromFile();
            picParams.CamParams[0].Window.Width = 20;
            picParams.CamParams[0].Window.Height = 10;
            // Only the first camera's window is shrunk; Single asserts that exactly one picture
            // comes back.
            PictureData picture = f.Proxy.GetPictureAsync(picParams).Result.Single();
            // One byte per pixel: a 20 by 10 window gives 200 bytes of data.
            Assert.Equal((PictureData.PicStatus.GET_PICTURE_OK, 20, 10, 200), (picture.status, picture.width, picture.height, picture.data.Length));
            picture.PictureDataTransformBmp();
            Assert.Equal((byte)'B', picture.data[0]);
            // After conversion to BMP the data holds a 14-byte file header, a 40-byte info header,
            // a 1024-byte palette of 256 four-byte entries and the 200 pixels, 1278 bytes in all.
            Assert.Equal(14 + 40 + 1024 + 20 * 10, picture.data.Length);

            // fetch lists the files on the device with their sizes.
            Assert.Equal("2 file(s)\nIMG_0001.RAW: 512 bytes\nIMG_0002.RAW: 300 bytes", f.Run("fetch"));
            Assert.Contains("x48, GET_PICTURE_OK", f.Run("picture 5"));
        }

        [Fact]
        public void TakesAFalconPictureOfTheWindowAsked()
        {
            using var f = new DeviceFixture("FF100");
            // The FF100 model takes a picture of the 40 by 20 window asked for, and camera 1 is
            // named _LeftInboard.BMP.
            Assert.Matches("_LeftInboard.BMP: 40x20, GET_PICTURE_OK$", f.Run("picture 1 40 20"));
        }

        [Fact]
        public void UpgradesFirmwareOverTcp()
        {
            using var f = new DeviceFixture();
            string file = Path.GetTempFileName();
            // A 5000-byte file of zeros is sent as DSP firmware, and the HawkStandIn records the
            // length and type it receives.
            File.WriteAllBytes(file, new byte[5000]);
            Assert.Equal("OK", f.Run($"firmware {file} dsp"));
            Assert.Equal((5000, (byte)FirmwareFileTypes.FILE_TYPE_DSP_FW), (f.Device.LastFirmwareLength, f.Device.LastFirmwareType));
            // An empty image is refused with INVALID_PARAM.
            Assert.Equal(ResponseCode.INVALID_PARAM, f.Proxy.SendNewFwFile(new byte[0], FirmwareFileTypes.FILE_TYPE_TIVA_FW, 1));
        }

        [Fact]
        public void FirmwareOverUsbGoesThroughMtpWhichFindsNoDevice()
        {
            var proxy = new PribevioDeviceProxy();
            var usbDevice = new USBDevice(new DeviceInfo { Model = "GCH100", ConnectionType = ConnectType.USB });
            // Puts an unconnected USB device into the proxy's private field, so the USB firmware
            // path runs with no device present.
            typeof(PribevioDeviceProxy).GetField("m_connectedDevice", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(proxy, usbDevice);

            Assert.Equal(ResponseCode.ERROR, proxy.SendNewFwFile(new byte[10], FirmwareFileTypes.FILE_TYPE_TIVA_FW, 1));
            // The failed transfer leaves the proxy reporting no connected device.
            Assert.False(proxy.IsDeviceConnected());
        }

        [Fact]
        public void ValidationIsRefusedWithoutALicence()
        {
            using var f = new DeviceFixture();
            // Without a licence the command fails and prints ApplicationInvalid; the status is
            // also kept for GetLastValidationStatus.
            Assert.Equal("ApplicationInvalid", f.Run("validate", expectSuccess: false));
            Assert.Equal("ApplicationInvalid", f.Proxy.GetLastValidationStatus().ToString());
        }

        [Fact]
        public void ResetsAndSendsRawMessages()
        {
            using var f = new DeviceFixture();
            // raw sends the hex message given and prints the reply's id and its payload in hex.
            Assert.StartsWith("0x1203: ", f.Run("raw 0203"));
            Assert.Equal("0x0028: 9902", f.Run("raw 0299"));
            Assert.Equal("OK", f.Run("reset"));
            // The HawkStandIn counts the reset requests it receives.
            Assert.Equal(1, f.Device.Resets);
        }

        [Fact]
        public void CollectsAssertionsAndLogsUnknownMessages()
        {
            using var f = new DeviceFixture();
            // Logger.LogDebug is static, so it is set back below for later tests.
            Logger.LogDebug = true;
            f.Device.SendAssertion("A17", "Camera fault");
            // The assertion arrives as an unsolicited event, so the test waits for it to be
            // collected before asking.
            Thread.Sleep(300);
            Assert.Equal("A17 - Camera fault", f.Run("assertions"));
            // Taking picture 0 also brings a message type the library does not know, which must be
            // logged with its id.
            f.Run("picture 0");
            Logger.LogDebug = false;
            Assert.Contains("Received unknown message:\nid: 1101", File.ReadAllText(Logger.m_file_name));
        }
    }
}

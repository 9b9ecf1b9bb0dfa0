/*
 * Checks rules the device jobs depend on: message framing across TCP reads, setters that fall back
 * to reading the mode back, and reconnection by the ping loop. Two more cover restarting that loop
 * after a Wi-Fi change and the JSON carried by take-picture messages.
 */
using System;
using System.Linq;
using System.Threading;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Tests;
using Xunit;

namespace HDT.Tests
{
    /// <summary>
    /// The rules the device jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void MessagesSplitAcrossReadsOrSharingOneAreCutApart()
        {
            // The TCPDevice is never connected; chunks are fed straight to DataReceivedHandler as
            // if read from the socket.
            var device = new TCPDevice(new DeviceInfo { Model = "GCH100" });
            DeviceAssertion asserted = null;
            device.OnDeviceAsserted += (s, e) => asserted = e.Data;
            var version = new GetVersionResponse();
            version.SetField((3u << 24) | (1u << 16) | 7u, 6);
            var assertion = new Message();
            assertion.Initialize((ushort)MessageType.DEVICE_ASSERTED_EVENT, 12);
            // Twelve bytes: the code "E42" padded with nulls to eight bytes, then "oops".
            System.Text.Encoding.UTF8.GetBytes("E42\0\0\0\0\0oops").CopyTo(assertion.Data(), 6);
            byte[] stream = version.Data().Concat(assertion.Data()).ToArray();

            // The first chunk holds only part of a header, and the second runs from the version
            // reply into the assertion. The handler must buffer partial data and split the stream
            // into two messages.
            foreach (var chunk in new[] { stream[..4], stream[4..20], stream[20..] })
            {
                device.DataReceivedHandler(this, new DataReceivedArgs(new Message(chunk)));
            }

            Assert.Equal("3.1.7.0", device.Info.Firmware.ToString());
            Assert.Equal(("E42", "oops"), (asserted.Code, asserted.Description));
        }

        [Fact]
        public void SetterReadsTheModeBackWhenTheDeviceDoesNotAnswer()
        {
            using var f = new DeviceFixture();
            f.Device.Unanswered.Add((ushort)MessageType.SET_CLUB_MODE_REQ);
            // With SET_CLUB_MODE_REQ unanswered, the setter reads the mode back and reports OK
            // because the mode matches.
            Assert.Equal("OK", f.Run("set club on"));
            f.Device.Unanswered.Add((ushort)MessageType.SET_RADIO_MODE_REQ);
            f.Device.Unanswered.Add((ushort)MessageType.GET_RADIO_MODE_REQ);
            // When the read-back also goes unanswered, the set is reported as failed.
            Assert.Equal("Failed", f.Run("set radio off", expectSuccess: false));
        }

        [Fact]
        public void PingLoopReconnectsADroppedDeviceAndTheProxyReportsTheDrop()
        {
            using var f = new DeviceFixture();
            bool dropped = false;
            f.Proxy.OnDisconnect += (s, e) => dropped = true;
            // A second, separate TCPDevice connection to the same HawkStandIn, used to watch the
            // ping loop reconnect.
            var device = new TCPDevice(f.Proxy.ListAvailableDevicesAsync().Result[0]);
            Assert.True(device.Connect());

            f.Device.DropConnections();

            // Waits up to ten seconds for the proxy to report the drop and for the second device
            // to reconnect. One open connection shows that only the second device came back, and
            // the proxy stays disconnected.
            Assert.True(SpinWait.SpinUntil(() => dropped && device.IsConnected() && f.Device.OpenConnections == 1, 10000));
            Assert.False(f.Proxy.IsDeviceConnected());
            device.Disconnect();
        }

        [Fact]
        public void ARequestAfterAWifiChangeRestartsThePingLoop()
        {
            using var f = new DeviceFixture();
            Assert.Equal("OK", f.Run("wifi set Home secret"));
            Thread.Sleep(300);
            // After a Wi-Fi change the ping loop has stopped, and the next request must start it
            // again.
            Assert.False(f.ConnectedDevice.pingThreadExists_);

            f.Run("temperature");

            Thread.Sleep(300);
            Assert.True(f.ConnectedDevice.pingThreadExists_);
        }

        [Fact]
        public void TakePictureMessageGivesTheParametersJsonForBothConstructors()
        {
            var picParams = TakePictureParametersHawk.GetDefaultPicParamsFromFile();
            // A second camera with FullFrame set checks that both constructors handle more than
            // one camera.
            picParams.CamParams.Add(new CameraParametersHawk { CameraID = CameraID.Club2, FullFrame = true });
            Assert.True(DeviceInterfaceLibUnitTestAdapter.TestTakePictureMessageCtor(picParams));
            // Camera IDs appear in the message JSON as text names, not numbers.
            Assert.Contains("\"CameraID\":\"Left Outboard\"", System.Text.Encoding.UTF8.GetString(new TakePictureMessage(picParams).Data()));
        }
    }
}

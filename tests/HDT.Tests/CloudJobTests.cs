/*
 * Drives the cloud proxy end to end: each test wires a PribevioCloudProxy to a HawkStandIn device
 * over loopback and to a DiagnosticServer over HTTP, then checks what the proxy posts back.
 * Commands reach the proxy by queueing JSON on the server and calling Start. The proxy then polls,
 * runs each command on the device and posts a response, which NextPost takes from the server's
 * Posted collection in order. The unsolicited sends, SendShot and SendLog, post without Start. The
 * constructor must set the host setting before FindHawkDevices, and Dispose must see termination_
 * signalled before it stops the server and device.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using CloudProxyService;
using CloudProxyService.HdtWebStructures;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Networking;
using DeviceStandIn;
using ServerStandIn;
using Xunit;

namespace HDT.Tests
{
    /// <summary>
    /// The server's remote diagnostics through PribevioCloudProxy, against the device and server stand-ins.
    /// </summary>
    public class CloudJobTests : IDisposable
    {
        private readonly HawkStandIn device_ = new HawkStandIn(logText: "device log\n");
        private readonly DiagnosticServer server_ = new DiagnosticServer();
        /// <summary>
        /// Handed to the proxy, which is expected to signal it once shutdown finishes; Dispose
        /// waits on it.
        /// </summary>
        private readonly ManualResetEvent termination_ = new ManualResetEvent(false);
        private readonly PribevioCloudProxy proxy_;

        public CloudJobTests()
        {
            // The device picks its own port. The environment setting is process-wide, which is one
            // reason the assembly turns off parallel test runs.
            Environment.SetEnvironmentVariable(DeviceManager.DeviceHostsSetting, "127.0.0.1:" + device_.Start());
            // The short polling interval keeps each test from waiting long for the first poll once
            // Start is called.
            proxy_ = new PribevioCloudProxy(termination_, new HttpClient { BaseAddress = new Uri(server_.Start()) }) { CurrentPollingInterval = 200 };
            // .Result blocks until discovery and connection finish; the first device found is the
            // one configured just above.
            Assert.True(proxy_.ConnectAsync(proxy_.FindHawkDevices(false).Result[0]).Result);
        }

        public void Dispose()
        {
            proxy_.Shutdown();
            // Waits up to ten seconds after Shutdown for the proxy to signal termination_, before
            // its server and device are stopped.
            Assert.True(termination_.WaitOne(10000));
            server_.Stop();
            device_.Stop();
        }

        private JsonElement NextPost(string expectedCommand)
        {
            // Blocks up to 60 seconds for the next response the server received. Posts come out in
            // the order the proxy sent them, so a test expecting two must read them in sending
            // order.
            Assert.True(server_.Posted.TryTake(out var post, TimeSpan.FromSeconds(60)), "nothing posted");
            Assert.Equal(expectedCommand, post.Command);
            return JsonDocument.Parse(post.Body).RootElement;
        }

        /// <summary>
        /// Builds one command object with a fresh guid. parameters is pasted raw between the
        /// brackets, so it must be zero or more comma-separated JSON objects. Example:
        /// Command("SendLogFile", "{\"logFile\":\"1\"}") gives {"guid":"&lt;new
        /// guid&gt;","name":"SendLogFile","parameters":[{"logFile":"1"}]}.
        /// </summary>
        private static string Command(string name, string parameters = "") =>
            $"{{\"guid\":\"{Guid.NewGuid()}\",\"name\":\"{name}\",\"parameters\":[{parameters}]}}";

        [Theory]
        [InlineData("SendAllDeviceInfo", "", "\"firmware\":\"3.0.5.0\"")]
        [InlineData("RebootDevice", "", "\"payload\":null")]
        [InlineData("SendTrackMode", "", "\"CurrentTrackingMode\":0")]
        [InlineData("SendLogFile", "{\"logFile\":\"1\"}", "\"file_name\":")]
        [InlineData("SaveLastShot", "{\"shotType\":\"1\"}", "\"fileExt\":\".CLUB\"")]
        [InlineData("SendErrorCodes", "", "\"code\":\"E101\"")]
        [InlineData("SendPicture", "{\"sensorIndex\":\"5\"},{\"windowWidth\":\"20\"},{\"windowHeight\":\"10\"}", "\"width\":20")]
        [InlineData("SendEnvironmentInfo", "", "\"temperature\":35")]
        [InlineData("SendLedCalData", "", "\"LeftLowRail\"")]
        [InlineData("SendDeviceDocket", "", "\"offlineDays\":30")]
        [InlineData("TerminalExchange", "{\"terminalCmd\":\"get radio\"}", "\"terminalResponse\":\"on\"")]
        public void RunsServerCommandAndPostsItsResponse(string name, string parameters, string expectedPayload)
        {
            // The server hands out a JSON array, so one queue call can carry several commands for
            // a single poll.
            server_.Queue($"[{Command(name, parameters)}]");
            proxy_.Start();

            JsonElement response = NextPost(name);

            Assert.Equal((int)ResponseCode.OK, response.GetProperty("responseCode").GetInt32());
            Assert.Equal("H1234567", response.GetProperty("serialNum").GetString());
            // The payload is checked as a fragment of the whole response text, so the expected
            // string must match the serialiser's exact spacing and casing.
            Assert.Contains(expectedPayload, response.ToString());
        }

        [Fact]
        public void SendsTheToolsOwnLogForHdtLogFile()
        {
            // logFile "0" asks for the tool's own log rather than a device log; its file name
            // carries "_HDT_".
            server_.Queue($"[{Command("SendLogFile", "{\"logFile\":\"0\"}")}]");
            proxy_.Start();

            JsonElement payload = NextPost("SendLogFile").GetProperty("payload");

            Assert.Contains("_HDT_", payload.GetProperty("file_name").GetString());
            Assert.NotEmpty(payload.GetProperty("log_file").GetBytesFromBase64());
        }

        [Fact]
        public void BadParametersAnswerInvalidParamAndUnknownCommandsAnswerNothing()
        {
            // The unknown command gets no post at all, so the first post must be SaveLastShot,
            // which lacks its shotType. NextPost's command check would fail if Bogus had been
            // answered. sensorIndex 12 is refused by SendPicture.
            server_.Queue($"[{Command("Bogus")},{Command("SaveLastShot")},{Command("SendPicture", "{\"sensorIndex\":\"12\"}")}]");
            proxy_.Start();

            Assert.Equal((int)ResponseCode.INVALID_PARAM, NextPost("SaveLastShot").GetProperty("responseCode").GetInt32());
            Assert.Equal((int)ResponseCode.INVALID_PARAM, NextPost("SendPicture").GetProperty("responseCode").GetInt32());
        }

        [Fact]
        public void SendsTheShotAndTheLogsUnsolicited()
        {
            // No Start here: SendShot and SendLog post at once and return the answer code.
            var shot = new SendShotInfo { club = SendShotInfo.Club.Wedge, comments = "too short", shot_type = (byte)SendShotInfo.ShotType.BallShot };
            shot.problems.Add(SendShotInfo.ProblemsChecked.BallSpeed);

            Assert.Equal(ResponseCode.OK, proxy_.SendShot(shot).Result);
            JsonElement payload = NextPost("SaveLastShot").GetProperty("payload");
            // Club.Wedge is posted as 104, and a BallShot type is saved with the ".BALL"
            // extension.
            Assert.Equal((104, "too short", ".BALL"), (payload.GetProperty("club").GetInt32(), payload.GetProperty("comments").GetString(),
                payload.GetProperty("file").GetProperty("fileExt").GetString()));

            // SendLog posts twice, first the device log and then the tool's own log, and the two
            // NextPost calls below read them in that order.
            Assert.Equal(ResponseCode.OK, proxy_.SendLog().Result);
            Assert.Equal("device log\n", System.Text.Encoding.UTF8.GetString(NextPost("SendLogFile").GetProperty("payload").GetProperty("log_file").GetBytesFromBase64()));
            Assert.Contains("_HDT_", NextPost("SendLogFile").GetProperty("payload").GetProperty("file_name").GetString());
        }

        [Fact]
        public void AShotTheDeviceDoesNotSaveIsPostedAsAnError()
        {
            // The HawkStandIn ignores save-shot requests, so the proxy returns ERROR to the caller
            // and still posts a response carrying that code.
            device_.Unanswered.Add((ushort)MessageType.SAVE_LAST_SHOT_REQ);

            Assert.Equal(ResponseCode.ERROR, proxy_.SendShot(new SendShotInfo()).Result);
            Assert.Equal((int)ResponseCode.ERROR, NextPost("SaveLastShot").GetProperty("responseCode").GetInt32());
        }

        [Fact]
        public void GivesTheWindowsDiagnostics()
        {
            var token = CancellationToken.None;
            // Start begins polling, and TechSupportStatus reflects the polls after the one-second
            // sleep below.
            proxy_.Start();

            Assert.Equal("3.0.5.0", proxy_.GetVersionInfoAsync(token).Result.ToString());
            Assert.Equal("Golf, Soccer", string.Join(", ", proxy_.GetGamesAsync(token).Result.EnabledTrackingModes));
            Assert.Equal("Not Asserted, E101:2, W203:1", proxy_.GetStatusCodesAsync(token).Result);
            // Without a licence validation is refused, and the result is kept for
            // GetLastValidationStatus.
            Assert.Equal(DeviceValidationStatus.ApplicationInvalid, proxy_.ValidateAsync(token).Result);
            Assert.Equal(DeviceValidationStatus.ApplicationInvalid, proxy_.GetLastValidationStatus());
            Assert.False(proxy_.IsClubModeEnabledAsync(token).Result);
            // Gives the loop time for several polls at the short interval; with nothing queued on
            // the server, the status read is NoContent.
            Thread.Sleep(1000);
            Assert.Equal(HttpStatusCode.NoContent, proxy_.TechSupportStatus);
            Assert.Single(proxy_.FindHawkDevices(true).Result);
        }
    }
}

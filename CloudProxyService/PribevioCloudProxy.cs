/*
 * Bridges a connected device and the diagnostic server. A background loop polls the server with
 * the device's identity and hands each returned command to the command manager, which runs it on
 * the device proxy. The loop, the command manager and the one-shot diagnostic, shot and log
 * methods all share the same device proxy and HttpClient. Connect first, then Start; Shutdown
 * cancels the loop and, once it has ended, shuts the device proxy down and signals the termination
 * event the caller waits on.
 */
using CloudProxyService.HdtWebStructures;
using CloudProxyService.Utilities;
using DeviceInterfaceLib;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Extensions;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace CloudProxyService
{
    /// <summary>
    /// Connects a device to the PRIBEVIO diagnostic server: polls it for commands and runs them on the device.
    /// </summary>
    public class PribevioCloudProxy
    {
        private readonly ManualResetEvent m_termination;
        private readonly HttpClient m_client;
        private readonly PribevioDeviceProxy m_device_proxy = new PribevioDeviceProxy();
        private readonly CommandExecutionManager m_command_manager;
        private readonly CancellationTokenSource m_cts = new CancellationTokenSource();
        private Task m_polling_task = Task.CompletedTask;

        public PribevioCloudProxy(ManualResetEvent termination, HttpClient client)
        {
            m_termination = termination;
            m_client = client;
            // A client with no base address is pointed at the production API; a base address that
            // is already set is kept.
            m_client.BaseAddress ??= new Uri(PribevioApiDefinitions.ProductionApi);
            m_command_manager = new CommandExecutionManager(m_device_proxy, m_client);
            // Re-raises device disconnects to this class's subscribers, with the device proxy as
            // the sender.
            m_device_proxy.OnDisconnect += (sender, e) => OnDisconnect?.Invoke(sender, e);
        }

        public event EventHandler<EventArgs> OnDisconnect;

        /// <summary>
        /// Milliseconds waited between polls, read on each pass, so a change applies to the next
        /// wait.
        /// </summary>
        public int CurrentPollingInterval { get; set; } = 2000;

        /// <summary>
        /// Status of the last poll of the server; Unused before the first.
        /// </summary>
        public HttpStatusCode TechSupportStatus { get; private set; } = HttpStatusCode.Unused;

        public void Start()
        {
            m_polling_task = Task.Run(PollAsync);
        }

        public void Shutdown()
        {
            m_cts.Cancel();
            // The continuation runs once the loop ends; if Start was never called, the task is
            // already complete and cleanup runs at once. The token is never reset, so a later
            // Start ends immediately.
            m_polling_task.ContinueWith(t =>
            {
                m_device_proxy.Shutdown();
                m_termination.Set();
            });
        }

        private async Task PollAsync()
        {
            while (!m_cts.IsCancellationRequested)
            {
                try
                {
                    // Nothing is polled until a device is known and connected; the loop waits and
                    // checks again.
                    DeviceInfo dev = m_device_proxy.DeviceInfo;
                    if (dev != null && m_device_proxy.IsDeviceConnected())
                    {
                        var uri = new Uri(m_client.BaseAddress, PribevioApiDefinitions.PollingEndpoint + PribevioApiDefinitions.BuildPollingQuery(dev));
                        HttpResponseMessage response = await m_client.GetAsync(uri, m_cts.Token);
                        TechSupportStatus = response.StatusCode;
                        string body = await response.Content.ReadAsStringAsync(m_cts.Token);
                        // Only a 200 with a non-empty body carries a command; any other status is
                        // just recorded.
                        if (response.StatusCode == HttpStatusCode.OK && body.Length > 0)
                        {
                            Command cmd = JsonSerializer.Deserialize<Command>(body);
                            await m_command_manager.ExecuteCommandAsync(cmd, m_cts.Token);
                            // Skips the delay, so the next poll follows a command at once.
                            continue;
                        }
                    }
                }
                catch (OperationCanceledException) when (m_cts.IsCancellationRequested)
                {
                    // Ends the loop only when Shutdown has cancelled. Other exceptions, such as
                    // JSON or command failures, go to the next handler, are logged, and polling
                    // resumes after the delay.
                    break;
                }
                catch (Exception ex)
                {
                    Logger.Error("CLOUD: Polling failed: " + ex.Message);
                }
                // The empty continuation swallows the delay's cancellation, so Shutdown cuts the
                // wait short and the while condition then stops the loop.
                await Task.Delay(CurrentPollingInterval, m_cts.Token).ContinueWith(t => { });
            }
        }

        public async Task<IList<DeviceInfo>> FindHawkDevices(bool all)
        {
            var devices = await m_device_proxy.ListAvailableDevicesAsync();
            // all=true keeps any valid device type; false keeps only devices named as the primary
            // type.
            return devices.Where(d => all ? PribevioApiDefinitions.IsValidDeviceType(d.Name) : d.Name == PribevioApiDefinitions.GCHawkDeviceTypePrimary).ToList();
        }

        public Task<bool> ConnectAsync(DeviceInfo device)
        {
            return Task.Run(() => m_device_proxy.Connect(device));
        }

        public void Disconnect()
        {
            m_device_proxy.Disconnect();
        }

        public Task<VersionData> GetVersionInfoAsync(CancellationToken token)
        {
            // The device call runs on the thread pool; cancelling the token only stops the wait,
            // and the call itself keeps running. The other wrappers below work the same way.
            return Task.Run(m_device_proxy.GetVersionInfo).WithWaitCancellation(token);
        }

        public Task<TrackingStatus> GetGamesAsync(CancellationToken token)
        {
            return Task.Run(m_device_proxy.GetTrackMode).WithWaitCancellation(token);
        }

        public Task<string> GetStatusCodesAsync(CancellationToken token)
        {
            // Gives null when the device returns no error codes.
            return Task.Run(() => m_device_proxy.GetErrorCodes()?.ToString()).WithWaitCancellation(token);
        }

        public async Task<IPStatus> GetInternetStatusAsync(CancellationToken token)
        {
            using var ping = new Ping();
            // A ping that cannot be sent throws instead of returning a status; the example prints
            // the inner exception's message.
            PingReply reply = await ping.SendPingAsync(PribevioApiDefinitions.PribevioDomainName).WithWaitCancellation(token);
            return reply.Status;
        }

        public Task<DeviceValidationStatus> ValidateAsync(CancellationToken token)
        {
            return Task.Run(m_device_proxy.Validate).WithWaitCancellation(token);
        }

        public DeviceValidationStatus GetLastValidationStatus()
        {
            return m_device_proxy.GetLastValidationStatus();
        }

        public Task<bool> IsClubModeEnabledAsync(CancellationToken token)
        {
            // Only an exact true counts as enabled; any other result gives false.
            return Task.Run(() => m_device_proxy.GetClubMode() == true).WithWaitCancellation(token);
        }

        public Task<ResponseCode> SendShot(SendShotInfo shotInfo)
        {
            // Sends outside the polling loop, for whatever device is current at the time of the
            // call.
            return m_command_manager.SendShotUnsolicitedAsync(shotInfo, m_device_proxy.DeviceInfo);
        }

        public Task<ResponseCode> SendLog()
        {
            return m_command_manager.SendLogsUnsolicitedAsync(m_device_proxy.DeviceInfo);
        }
    }
}

/*
 * Wraps one tracking device, reached over USB or the network, behind a single object that forwards
 * queries and commands and turns a missing connection into null, false, an empty or invalid value,
 * or DEVICE_DISCONNECTED. Connect chooses the transport and attaches handlers to the device's
 * events, and Disconnect detaches them. Those handlers store the incoming shot, picture, log file,
 * firmware result or assertion in fields and signal a ManualResetEvent. Request methods reset the
 * matching event, send the request, then wait on it with a timeout, so the reply reaches the
 * caller through that shared state. Mode setters recover from a failed set by sleeping and reading
 * the mode back, and USB firmware goes through an MTP transfer that drops and re-makes the
 * connection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib
{
    /// <summary>
    /// Holds at most one connected device at a time. Each kind of reply has a single field and a
    /// single event, so requests of one kind must run one at a time or they would share and
    /// overwrite each other's reply.
    /// </summary>
    public class PribevioDeviceProxy
    {
        /// <summary>
        /// Null whenever no device is connected. Almost every forwarding method checks it with ?.
        /// and returns its disconnected default instead of throwing.
        /// </summary>
        private Device m_connectedDevice = null;
        /// <summary>
        /// Only used to list available devices and to shut down in Shutdown; it is independent of
        /// the connected device.
        /// </summary>
        private DeviceManager m_manager = new DeviceManager();
        /// <summary>
        /// Volatile because Validate writes it and GetLastValidationStatus may read it from another
        /// thread.
        /// </summary>
        private volatile DeviceValidationStatus m_validation_status = DeviceValidationStatus.NotCompleted;
        /// <summary>
        /// Passed to the Task.Run calls that wait for pictures and shots; Shutdown cancels it.
        /// </summary>
        private CancellationTokenSource m_cts = new CancellationTokenSource();

        /// <summary>
        /// Set by ShotDataHandler only when the event carried non-null data, so SaveLastShotAsync
        /// can tell a timeout apart from a reply with no data.
        /// </summary>
        private bool m_shot_data_valid = false;
        private ManualResetEvent m_shot_received_evt = new ManualResetEvent(false);
        private SaveShotData m_shot_data = new SaveShotData();

        private ManualResetEvent m_pic_received_evt = new ManualResetEvent(false);
        /// <summary>
        /// Written by PicDataHandler on the device's event thread and read by the awaiting picture
        /// methods, hence volatile.
        /// </summary>
        private volatile PictureData m_lastPicture = null;
        /// <summary>
        /// Shared result bag for both GetPictureAsync overloads; each call clears it first and
        /// returns a snapshot array.
        /// </summary>
        private ConcurrentBag<PictureData> m_pictureCollection = new ConcurrentBag<PictureData>();

        private ManualResetEvent m_fw_complete_evt = new ManualResetEvent(false);
        /// <summary>
        /// Starts as ERROR and is only replaced when FwUpgradeComplete runs, which the firmware
        /// path waits for before reading it.
        /// </summary>
        private volatile ResponseCode m_fw_response = ResponseCode.ERROR;

        private ManualResetEvent m_log_file_evt = new ManualResetEvent(false);
        private LogFileData m_log_file = null;

        /// <summary>
        /// Appended by DeviceAssertionHandler and read by GetDeviceAssertions; every access locks
        /// the list itself.
        /// </summary>
        private List<DeviceAssertion> m_deviceAssertions = new List<DeviceAssertion>();

        private ManualResetEvent m_unknown_message_evt = new ManualResetEvent(false);

        /// <summary>
        /// Pause in milliseconds before a mode setter reads the mode back after a failed set.
        /// </summary>
        const int MODE_TIMEOUT_MS = 1000;
        public PribevioDeviceProxy()
        {
            // AppKey_ is static, so this assignment sets the key for every DeviceManager, not only
            // m_manager.
            DeviceManager.AppKey_ = "YOUR_APP_KEY";
        }

        public event EventHandler<EventArgs> OnDisconnect = null;

        /// <summary>
        /// Returns true only when the transport connected; every failure, including a null argument
        /// or an unsupported connection type, is logged and yields false with m_connectedDevice
        /// left null.
        /// </summary>
        public bool Connect(DeviceInfo device)
        {
            bool result = false;
            // Clears the previous device's validation result and assertions so they are not
            // reported for the new connection.
            m_validation_status = DeviceValidationStatus.NotCompleted;
            lock (m_deviceAssertions) m_deviceAssertions.Clear();

            // Tears down any current device first, which also detaches its event handlers, so only
            // one device is ever wired to this proxy.
            if (m_connectedDevice != null)
            {
                Logger.LogAndPrintLine("Already Connected! Severing connection first.", System.ConsoleColor.Yellow);
                Disconnect();
            }

            try
            {
                if (device == null)
                {
                    throw new ArgumentNullException(nameof(device));
                }

                // USB gets its own transport; the three network kinds share the TCP transport, and
                // any other value throws and ends up in the catch below.
                switch (device.ConnectionType)
                {
                    case ConnectType.USB:
                        m_connectedDevice = new USBDevice(device);
                        break;
                    case ConnectType.Ethernet:
                    case ConnectType.Wifi:
                    case ConnectType.WifiDirect:
                        m_connectedDevice = new TCPDevice(device);
                        break;
                    default:
                        throw new NotImplementedException($"Cannot connect to device via {device?.ConnectionType}");
                }

                // Handlers are attached only after the device reports a successful connection, so
                // a failed attempt leaves nothing subscribed.
                if (m_connectedDevice.Connect())
                {
                    m_connectedDevice.OnShotData += this.ShotDataHandler;
                    m_connectedDevice.OnPictureData += this.PicDataHandler;
                    m_connectedDevice.OnDisconnect += this.DisconnectHandler;
                    m_connectedDevice.OnFwUpgradeComplete += this.FwUpgradeComplete;
                    m_connectedDevice.OnLogFile += this.LogFileHandler;
                    m_connectedDevice.OnDeviceAsserted += this.DeviceAssertionHandler;
                    m_connectedDevice.OnUnknownMessageReceived += this.UnknownMessageHandler;
                    result = true;
                }
                else
                {
                    // Drops the transport that failed to connect so IsDeviceConnected and the
                    // forwarding methods treat the proxy as disconnected.
                    m_connectedDevice = null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine("Exception Caught: " + ex.Message);
                m_connectedDevice = null;
            }

            return result;
        }

        /// <summary>
        /// Runs when the device reports that it dropped; it cleans up this proxy first and only
        /// then re-raises OnDisconnect with the device as sender.
        /// </summary>
        private void DisconnectHandler(object sender, EventArgs e)
        {
            this.Disconnect();

            // Copies the delegate to a local so a subscriber leaving between the null check and
            // the call cannot cause a null call.
            EventHandler<EventArgs> handler = OnDisconnect;
            handler?.Invoke(sender, e);
        }

        public async Task<IList<DeviceInfo>> ListAvailableDevicesAsync()
        {
            return await m_manager.GetDevicesAsync();
        }

        public bool IsDeviceConnected()
        {
            return m_connectedDevice?.IsConnected() ?? false;
        }

        /// <summary>
        /// True only when a device is connected and its model, serial and connection type all
        /// match; the &amp;&amp; short-circuit keeps Info from being read when nothing is
        /// connected.
        /// </summary>
        public bool IsDeviceConnected(string model, string serial, ConnectType connection)
        {
            return IsDeviceConnected() && (m_connectedDevice.Info.Model.Equals(model)
                && m_connectedDevice.Info.Serial.Equals(serial)
                && m_connectedDevice.Info.ConnectionType == connection);
        }

        /// <summary>
        /// Safe to call with no device. Handlers are detached before the device's own Disconnect
        /// runs, so nothing it raises after that reaches this proxy.
        /// </summary>
        public void Disconnect()
        {
            if (m_connectedDevice != null)
            {
                m_connectedDevice.OnShotData -= this.ShotDataHandler;
                m_connectedDevice.OnPictureData -= this.PicDataHandler;
                m_connectedDevice.OnDisconnect -= this.DisconnectHandler;
                m_connectedDevice.OnFwUpgradeComplete -= this.FwUpgradeComplete;
                m_connectedDevice.OnLogFile -= this.LogFileHandler;
                m_connectedDevice.OnDeviceAsserted -= this.DeviceAssertionHandler;
                m_connectedDevice.OnUnknownMessageReceived -= this.UnknownMessageHandler;
            }
            m_connectedDevice?.Disconnect();
            m_connectedDevice = null;
        }

        /// <summary>
        /// Cancels pending waits first, then drops the device, then stops the manager; this
        /// instance is not meant for further use afterwards.
        /// </summary>
        public void Shutdown()
        {
            m_cts.Cancel();
            Disconnect();
            m_manager.Shutdown();
        }

        public Message SendMessage(Message message)
        {
            return m_connectedDevice?.SendMessage(message);
        }

        public bool? IsDev()
        {
            return m_connectedDevice?.IsDev();
        }

        public TrackerStatusData GetTrackerStatus()
        {
            return m_connectedDevice?.GetTrackerStatus();
        }

        public bool? GetClubMode()
        {
            return ConvertNullableMode(m_connectedDevice?.GetClubMode());
        }

        public bool? GetAlignmentStickMode()
        {
            return ConvertNullableMode(m_connectedDevice?.GetAlignmentStickMode());
        }

        public bool? GetApipaMode()
        {
            return ConvertNullableMode(m_connectedDevice?.GetApipaMode());
        }

        public bool? GetBootMode()
        {
            return ConvertNullableMode(m_connectedDevice?.GetBootMode());
        }

        public bool? GetDhcpMonitor()
        {
            return ConvertNullableMode(m_connectedDevice?.GetDhcpMon());
        }

        public bool? GetPuttingModeEnabled()
        {
            return ConvertNullableMode(m_connectedDevice?.GetPuttingMode());
        }

        public bool? GetRadioMode()
        {
            return ConvertNullableMode(m_connectedDevice?.GetRadioMode());
        }

        /// <summary>
        /// Sleep mode uses its own on and off constants instead of MODE_ENABLED and MODE_DISABLED,
        /// so it cannot go through ConvertNullableMode; any other value, or no device, gives null.
        /// </summary>
        public bool? GetSleepMode()
        {
            //Note: the device was built before anyone thought to use 1 as true and 0 as false
            var deviceProxyRes = m_connectedDevice?.GetSleepMode();
            switch (deviceProxyRes)
            {
                case MessageConstants.SLEEP_MODE_ON: return true;
                case MessageConstants.SLEEP_MODE_OFF: return false;
            }
            return null;
        }

        public bool? GetWideSpinMode()
        {
            return ConvertNullableMode(m_connectedDevice?.GetWideSpinMode());
        }

        public KeyboardModeData GetKeyboardMode()
        {
            return m_connectedDevice?.GetKeyboardMode();
        }

        public void SetAutoShotSaveMode(bool enable)
        {
            m_connectedDevice?.SetAutoShotSaveMode(enable);
        }

        public bool? IsRightHanded()
        {
            return m_connectedDevice?.IsRightHanded();
        }

        public DeviceInfo DeviceInfo => m_connectedDevice?.Info;

        public ErrorCodesData GetErrorCodes()
        {
            return m_connectedDevice?.GetErrorCodes();
        }

        public LedCalData GetLedCalData()
        {
            return m_connectedDevice?.GetLedCalData();
        }

        public ResponseCode PingDsp()
        {
            // Both pings go through the device's PingDsp and differ only in the destination
            // constant.
            return m_connectedDevice?.PingDsp(MessageConstants.PING_DEST_DSP) ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode PingFpga()
        {
            return m_connectedDevice?.PingDsp(MessageConstants.PING_DEST_FPGA) ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public UsageData GetUsage()
        {
            return m_connectedDevice?.GetUsageData();
        }

        /// <summary>
        /// Runs the blocking wait on the thread pool. If no device is connected, no request is sent
        /// and the call returns an empty LogFileData after the 20 second timeout.
        /// </summary>
        public async Task<LogFileData> GetLogFileAsync(byte file_to_get)
        {
            return await Task.Run(() =>
            {
                // Reset before sending the request so a signal left over from an earlier log file
                // cannot end this wait early, and so a fast reply is not wiped out afterwards.
                m_log_file_evt.Reset();
                m_connectedDevice?.GetLogFile(file_to_get, 20);

                // Waits up to 20000 ms; on success returns whatever LogFileHandler stored,
                // otherwise a fresh empty LogFileData.
                if (m_log_file_evt.WaitOne(20000))
                {
                    return m_log_file;
                }
                else
                {
                    return new LogFileData();
                }
            });
        }

        /// <summary>
        /// Takes one picture and then downloads one image per camera entry, in order. The tracker
        /// is stopped for the duration and restarted in the finally block on every path, and the
        /// bag holds whatever images arrived, even after a timeout or exception.
        /// </summary>
        public async Task<ICollection<PictureData>> GetPictureAsync(TakePictureParametersHawk picParams)
        {
            m_pictureCollection.Clear();

            if (m_connectedDevice == null)
            {
                Logger.Error("Cannot request Get Picture, no device connected!");
            }
            else
            {
                try
                {
                    // Tracking is paused before the capture; the finally block below starts it
                    // again.
                    m_connectedDevice.StopTracker();

                    // Only the model string compared here is accepted by this overload; any other
                    // model is logged as unsupported and an empty result is returned.
                    if (m_connectedDevice?.Info?.Model?.Equals("GCH100") == true)
                    {
                        bool request_success = m_connectedDevice?.TakePicture(picParams) ?? false;
                        if (request_success)
                        {
                            foreach (var cam in picParams.CamParams)
                            {
                                // Cleared and reset per camera so the wait below only accepts the
                                // picture answering this camera's request.
                                m_lastPicture = null;
                                m_pic_received_evt.Reset();
                                m_connectedDevice.GetPicture(cam.CameraID, 20);
                                Logger.Debug("  Waiting for picture...");

                                // Waits up to 20 seconds per camera on the thread pool so the
                                // calling thread is not blocked.
                                bool wait_result = await Task.Run(() =>
                                {
                                    return m_pic_received_evt.WaitOne(20000);
                                }, m_cts.Token);

                                // Name format is yyMMddHHmmss, then device serial, then camera ID,
                                // with a .PNG extension.
                                String fName = $"{DateTimeOffset.Now:yyMMddHHmmss}_{m_connectedDevice.Serial}_{cam.CameraID}.PNG";

                                if (wait_result)
                                {
                                    // For full-frame captures the camera window is set to the
                                    // maximum sensor size; in this overload the stored width and
                                    // height come from TrueSize instead.
                                    if (cam.FullFrame)
                                    {
                                        cam.Window.Height = Constants.Constants.cameraMaxHeight;
                                        cam.Window.Width = Constants.Constants.cameraMaxWidth;
                                    }

                                    m_lastPicture.fileName = fName;
                                    m_lastPicture.sensorIndex = (int)cam.CameraID;
                                    m_lastPicture.width = cam.TrueSize.Width;
                                    m_lastPicture.height = cam.TrueSize.Height;
                                    m_pictureCollection.Add(m_lastPicture);
                                }
                                else
                                {
                                    // A timed-out camera is skipped and the loop moves on, so the
                                    // result can hold fewer images than camera entries.
                                    Logger.Error($"The GetPicture request timed out.");
                                    // Continue reading the rest of the images without throwing an actual exception
                                }
                            }
                        }
                        else
                        {
                            Logger.Error("The initial TakePicture request failed.");
                        }
                    }
                    else
                    {
                        Logger.Error("TakePicture not supported for Quad");
                    }
                }
                catch (NotSupportedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
                finally
                {
                    // The tracker restart and long-command cancel have their own catch so a
                    // failure here is logged without hiding the method's result.
                    try
                    {
                        m_connectedDevice.StartTracker();
                        m_connectedDevice.CancelLongCmd();
                    }
                    catch
                    {
                        Logger.Error("Failed to restart tracker");
                    }
                }
            }

            return m_pictureCollection.ToArray();
        }

        /// <summary>
        /// Same flow as the other overload but for the other model string and parameter type; here
        /// the stored width and height come from the camera window, which full-frame captures set
        /// to the maximum sensor size.
        /// </summary>
        public async Task<ICollection<PictureData>> GetPictureAsync(TakePictureParameters picParams)
        {
            m_pictureCollection.Clear();

            if (m_connectedDevice == null)
            {
                Logger.Error("Cannot request Get Picture, no device connected!");
            }
            else
            {
                try
                {
                    m_connectedDevice.StopTracker();

                    if (m_connectedDevice?.Info?.Model?.Equals("FF100") == true)
                    {
                        bool request_success = m_connectedDevice?.TakePicture(picParams) ?? false;
                        if (request_success)
                        {
                            foreach (var cam in picParams.CamParams)
                            {
                                m_lastPicture = null;
                                m_pic_received_evt.Reset();
                                m_connectedDevice.GetPicture(cam.CameraID, 20);
                                Logger.Debug("  Waiting for picture...");

                                bool wait_result = await Task.Run(() =>
                                {
                                    return m_pic_received_evt.WaitOne(20000);
                                }, m_cts.Token);

                                String fName = $"{DateTimeOffset.Now:yyMMddHHmmss}_{m_connectedDevice.Serial}_{cam.CameraID}.PNG";

                                if (wait_result)
                                {
                                    if (cam.FullFrame)
                                    {
                                        // We can't trust m_lastPicture.window, it contains incorrect value
                                        cam.Window.Height = Constants.Constants.cameraMaxHeight;
                                        cam.Window.Width = Constants.Constants.cameraMaxWidth;
                                    }

                                    m_lastPicture.fileName = fName;
                                    m_lastPicture.sensorIndex = (int)cam.CameraID;
                                    // Window size is used here; for a full frame it was just set
                                    // to the maximum sensor dimensions above.
                                    m_lastPicture.width = cam.Window.Width;
                                    m_lastPicture.height = cam.Window.Height;
                                    m_pictureCollection.Add(m_lastPicture);
                                }
                                else
                                {
                                    Logger.Error($"The GetPicture request timed out.");
                                    // Continue reading the rest of the images without throwing an actual exception
                                }
                            }
                        }
                        else
                        {
                            Logger.Error("The initial TakePicture request failed.");
                        }
                    }
                    else
                    {
                        Logger.Error("TakePicture not supported for Quad");
                    }
                }
                catch (NotSupportedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
                finally
                {
                    try
                    {
                        m_connectedDevice.StartTracker();
                        m_connectedDevice.CancelLongCmd();
                    }
                    catch
                    {
                        Logger.Error("Failed to restart tracker");
                    }
                }
            }

            return m_pictureCollection.ToArray();
        }

        /// <summary>
        /// Downloads files one after another until the device returns a status other than
        /// GET_PICTURE_OK and hands each to fetchCallback. Returns the count of files delivered, or
        /// -1 when the initial request fails or a download times out; the tracker is restarted in
        /// both cases.
        /// </summary>
        public async Task<int> FetchPicturesAsync(TakePictureParametersHawk picParams, Action<PictureData> fetchCallback)
        {
            // Stays 0 when no device is connected; after a caught exception the count so far is
            // returned.
            int numFiles = 0;
            if (m_connectedDevice == null)
            {
                Logger.Error("Cannot request TakePicture, no device connected!");
            }
            else
            {
                try
                {
                    m_connectedDevice.StopTracker();

                    bool request_success = m_connectedDevice.TakePicture(picParams);
                    if (!request_success)
                    {
                        Logger.Error("The initial TakePicture request failed.");
                        return -1;
                    }

                    PictureData.PicStatus pStatus = PictureData.PicStatus.GET_PICTURE_OK;
                    // Each pass requests the next file through CameraID.Fetch; the loop ends on
                    // the first status that is not OK, and that final reply is not counted.
                    do
                    {
                        m_lastPicture = null;
                        m_pic_received_evt.Reset();
                        m_connectedDevice.GetPicture(CameraID.Fetch, 20);
                        Logger.Debug("  Waiting for picture...");

                        bool wait_result = await Task.Run(() =>
                        {
                            return m_pic_received_evt.WaitOne(20000);
                        }, m_cts.Token);

                        if (!wait_result)
                        {
                            Logger.Error($"The GetPicture request timed out after {numFiles} successful attempt(s).");
                            return -1;
                        }

                        // A missing picture is treated as ERR_DEFAULT, which ends the loop.
                        pStatus = m_lastPicture?.status ?? PictureData.PicStatus.ERR_DEFAULT;

                        if (pStatus == PictureData.PicStatus.GET_PICTURE_OK)
                        {
                            // Parse file name from the data, ending with '\0'
                            int nameLength = -1;
                            // Starts at -1 so the first pass checks index 0; empty data exits with
                            // 0 without indexing the array.
                            do
                            {
                                nameLength++;
                            }
                            while (nameLength < m_lastPicture.data.Length && m_lastPicture.data[nameLength] != 0);

                            // A length of 0 means the data begins with NUL, and a length equal to
                            // the data size means no NUL was found; either way the name falls back
                            // to Temp.bin and the data is kept whole.
                            if (nameLength <= 0 || nameLength >= m_lastPicture.data.Length)
                            {
                                Logger.Error($"Issue parsing file name from message data, index={nameLength}, "
                                    + $"data size={m_lastPicture.data.Length}. Using 'Temp.bin'");

                                m_lastPicture.fileName = "Temp.bin";
                            }
                            else
                            {
                                m_lastPicture.fileName = Encoding.UTF8.GetString(m_lastPicture.data, 0, nameLength);
                                m_lastPicture.data = m_lastPicture.data.Skip(nameLength + 1).ToArray();
                            }

                            // The callback receives the same object this proxy refers to; the next
                            // pass replaces the field but not this object.
                            fetchCallback?.Invoke(m_lastPicture);

                            numFiles++;
                        }
                    }
                    while (pStatus == PictureData.PicStatus.GET_PICTURE_OK);
                }
                catch (NotSupportedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
                finally
                {
                    try
                    {
                        m_connectedDevice.StartTracker();
                        m_connectedDevice.CancelLongCmd();
                    }
                    catch
                    {
                        Logger.Error("Failed to restart tracker");
                    }
                }
            }

            return numFiles;
        }

        /// <summary>
        /// Resets the stored status before validating, so with no device connected both the return
        /// value and the stored status are NotCompleted.
        /// </summary>
        public DeviceValidationStatus Validate()
        {
            m_validation_status = DeviceValidationStatus.NotCompleted;
            if (m_connectedDevice != null)
            {
                m_validation_status = m_connectedDevice.Validate();
            }
            return m_validation_status;
        }

        /// <summary>
        /// Same as Validate but runs the device's DH validation; both write the one shared status
        /// field.
        /// </summary>
        public DeviceValidationStatus ValidateDH()
        {
            m_validation_status = DeviceValidationStatus.NotCompleted;
            if (m_connectedDevice != null)
            {
                m_validation_status = m_connectedDevice.ValidateDH();
            }
            return m_validation_status;
        }

        /// <summary>
        /// Returns the last value written by Connect, Validate or ValidateDH without talking to the
        /// device.
        /// </summary>
        public DeviceValidationStatus GetLastValidationStatus()
        {
            return m_validation_status;
        }

        public TrackingStatus GetTrackMode()
        {
            return m_connectedDevice?.GetTrackMode();
        }

        public VersionData GetVersionInfo()
        {
            return m_connectedDevice?.GetVersion();
        }

        /// <summary>
        /// Returns a copy taken under the lock, so the caller can enumerate it while new assertions
        /// keep arriving.
        /// </summary>
        public IList<DeviceAssertion> GetDeviceAssertions() { lock (m_deviceAssertions) return m_deviceAssertions.ToList(); }

        /// <summary>
        /// Always reports OK, even when no device is connected and no reset was sent.
        /// </summary>
        public ResponseCode ResetGcq()
        {
            m_connectedDevice?.ResetDevice();
            return ResponseCode.OK;
        }

        /// <summary>
        /// Returns DEVICE_DISCONNECTED or INVALID_PARAM before sending anything. USB devices are
        /// updated by an MTP file copy; other connections send the file and then wait for the
        /// device's completion event, whose code becomes the result.
        /// </summary>
        public ResponseCode SendNewFwFile(byte[] fileBytes, FirmwareFileTypes file_type, int wait_time_per_MB)
        {
            ResponseCode final_result = ResponseCode.ERROR;
            // Allows 10 seconds plus wait_time_per_MB for each MiB. With 30 per MB and a 5 MiB
            // file (5242880 bytes) that is 10 + 150 = 160 seconds. The product is taken as long
            // because, for example, 100 times 30000000 bytes would exceed the int range.
            int wait_time_seconds = 10 + (int)((long)wait_time_per_MB * (fileBytes?.Length ?? 0) / (1024 * 1024));
            if (this.m_connectedDevice == null || this.m_connectedDevice?.Info == null)
            {
                final_result = ResponseCode.DEVICE_DISCONNECTED;
            }
            else if (fileBytes == null || fileBytes.Length <= 0)
            {
                Logger.Debug("Invalid file sent to SendNewFwFile");
                final_result = ResponseCode.INVALID_PARAM;
            }
            else if (this.m_connectedDevice?.ConnectionType == ConnectType.USB)
            {
                bool mtp_success = UpgradeFwMtp(fileBytes, file_type);

                if (mtp_success)
                {
                    final_result = ResponseCode.OK;
                }
                else
                {
                    final_result = ResponseCode.ERROR;
                }
            }
            else
            {
                // Reset before the request so only the completion for this upgrade can end the
                // wait.
                m_fw_complete_evt.Reset();

                bool request_success = m_connectedDevice?.UpgradeFw(fileBytes, file_type, wait_time_seconds) ?? false;

                if (request_success)
                {
                    Logger.Debug($"Waiting {wait_time_seconds} seconds . . .");
                    // A timeout yields HOST_TIMEOUT; otherwise the result is the code
                    // FwUpgradeComplete stored, which is ERROR if the event carried no arguments.
                    if (m_fw_complete_evt.WaitOne(wait_time_seconds * 1000))
                    {
                        final_result = m_fw_response;
                    }
                    else
                    {
                        Logger.Debug("Final Firmware Response never received.");
                        final_result = ResponseCode.HOST_TIMEOUT;
                    }
                }
                else
                {
                    Logger.Debug("Initial request to upgrade FW failed. Size=" + fileBytes.Length);
                    final_result = ResponseCode.ERROR;
                }
            }

            return final_result;
        }

        /// <summary>
        /// Picks one of two hardware ID strings by whether the device is a Hawk device and builds a
        /// finder that searches for that ID.
        /// </summary>
        private static DeviceNet.Devices.MtpDeviceFinder CreateMtpDeviceFinder(bool isHawkDevice)
        {
            const string GaneshHardware = "vid_2c79&pid_0120";
            const string HawkHardware = "vid_2c79&pid_0130";
            string hardwareId = isHawkDevice ? HawkHardware : GaneshHardware;
            return new DeviceNet.Devices.MtpDeviceFinder(hardwareId);
        }

        /// <summary>
        /// Returns true only when the file was sent over MTP. The device is disconnected first
        /// because the transfer needs its own MTP connection, and Connect is called afterwards with
        /// the saved info whether the transfer worked or not.
        /// </summary>
        private bool UpgradeFwMtp(byte[] fileBytes, FirmwareFileTypes file_type)
        {
            bool result = false;

            // Saved before Disconnect, which sets m_connectedDevice to null, so the info is still
            // there for matching and for the reconnect.
            DeviceInfo orig = m_connectedDevice.Info;
            Disconnect();

            try
            {
                DeviceNet.Data.DeviceInfo di = new DeviceNet.Data.DeviceInfo()
                {
                    DateOfManufacture = orig.Date,
                    HWVersion = orig.Hardware,
                    ModelNumber = orig.Model,
                    ProductName = orig.Name,
                    SerialNumber = orig.Serial,
                };

                var finder = CreateMtpDeviceFinder(orig.IsHawkDevice());

                finder.FindDevices();
                // Picks the first found device whose info equals the one built from the saved
                // connection, using the library's default comparer.
                var devNetDevice = finder.DeviceConnectionInfos.Where(x =>
                    DeviceNet.Data.DeviceInfoEqualityComparer.Default.Equals(x.DeviceInfo, di)).
                    FirstOrDefault();

                if (devNetDevice == null)
                {
                    // Thrown when no matching device is found; the catch below logs it and the
                    // method returns false.
                    throw new ArgumentNullException("deviceConnectionInfo");
                }

                var device = DeviceNet.Devices.DeviceFactory.CreateDevice(di);

                String targetName = "Unknown.bin";
                // The target name tells the device which image the file holds; a type not listed
                // keeps Unknown.bin.
                switch (file_type)
                {
                    case FirmwareFileTypes.FILE_TYPE_BOOT_FW:
                        targetName = "DBOOT.bin";
                        break;
                    case FirmwareFileTypes.FILE_TYPE_DSP_FW:
                        targetName = "DSP.bin";
                        break;
                    case FirmwareFileTypes.FILE_TYPE_TIVA_FW:
                        targetName = "TIVA.bin";
                        break;
                    case FirmwareFileTypes.FILE_TYPE_RADIO_FW:
                        targetName = "REDPINE.bin";
                        break;
                }

                device.Mtp.ConnectionInfo = devNetDevice.ConnectionInfo;
                device.Mtp.Connect();
                // The MTP session is closed in finally even when sending fails; the failure still
                // reaches the outer catch.
                try
                {
                    device.Mtp.SendFile(fileBytes, targetName);
                }
                finally
                {
                    device.Mtp.Disconnect();
                }

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception updating FW via MTP: " + ex.Message);
                Logger.LogLine(ex.ToString());
            }

            Logger.Debug("Reconnecting to device after MTP send...");
            Connect(orig);
            return result;
        }

        public WifiStatusData GetWifiStatus()
        {
            return m_connectedDevice?.GetWifiStatus();
        }

        public DeviceDocketData GetDocket()
        {
            return m_connectedDevice?.GetDocketInfo();
        }

        public OpenConnectionsData GetOpenConnections()
        {
            return m_connectedDevice?.GetOpenConnections();
        }

        /// <summary>
        /// LOG_MODE_INVALID stands for no device connected or no answer, and EnsureLogDisabled
        /// treats it as an error.
        /// </summary>
        public LogMode GetLogMode()
        {
            return m_connectedDevice?.GetLogMode() ?? LogMode.LOG_MODE_INVALID;
        }

        public bool SetLogMode(LogMode mode)
        {
            return m_connectedDevice?.SetLogMode(mode) ?? false;
        }

        /// <summary>
        /// Clears the valid flag and resets the event before asking for the shot, so neither can be
        /// left over from an earlier shot. The result tells a timeout (ACTION_TIMED_OUT) apart from
        /// a reply with no data (ERROR).
        /// </summary>
        public async Task<SaveShotData> SaveLastShotAsync(byte shotType)
        {
            m_shot_data_valid = false;

            if (m_connectedDevice == null)
            {
                Logger.Error("Cannot request Save Shot, no device connected!");
                return new SaveShotData() { status = ResponseCode.DEVICE_DISCONNECTED };
            }

            m_shot_received_evt.Reset();
            // A null status here only happens when the device is disconnected between the check
            // above and this call; it maps to ERROR below.
            var initial_request_status = m_connectedDevice?.GetLatestShot(shotType, 30);

            if (initial_request_status != ResponseCode.OK)
            {
                Logger.Error($"Initial Request for Save Shot returned: {initial_request_status}");
                return new SaveShotData() { status = initial_request_status ?? ResponseCode.ERROR };
            }

            Logger.Debug("  Waiting for shot data...");
            // Waits up to 30 seconds on the thread pool for ShotDataHandler to signal.
            bool request_successful = await Task.Run(() =>
            {
                return m_shot_received_evt.WaitOne(30000);
            }, m_cts.Token);

            if (request_successful && m_shot_data_valid)
            {
                Logger.Debug("  Got the shot data ! ");
                m_shot_data.status = ResponseCode.OK;
                // Club shots are tagged with a .CLUB extension; every other shot type is tagged
                // .BALL.
                switch (shotType)
                {
                    case MessageConstants.SHOT_TYPE_CLUB:
                        m_shot_data.fileExt = ".CLUB";
                        break;
                    default:
                        m_shot_data.fileExt = ".BALL";
                        break;
                }
                // Returns the field's own object, which the next received shot replaces in the
                // field.
                return m_shot_data;
            }
            else
            {
                if (!request_successful)
                {
                    Logger.Error("Failed to get shot from device - Timeout");
                    return new SaveShotData() { status = ResponseCode.ACTION_TIMED_OUT };
                }
                else
                {
                    Logger.Error("Failed to get shot from device - Data is Null");
                    return new SaveShotData() { status = ResponseCode.ERROR };
                }
            }
        }

        public AccelerometerData GetAccelData(bool useOffset = false)
        {
            return m_connectedDevice?.GetAccelerometer(useOffset);
        }

        public AltimeterData GetAltData()
        {
            return m_connectedDevice?.GetAltimeter();
        }

        public BatteryInfo GetBatteryInfo()
        {
            return m_connectedDevice?.GetBatteryInfo();
        }

        public BatteryReset GetBatteryResetInfo()
        {
            return m_connectedDevice?.GetBatteryResetInfo();
        }

        /// <summary>
        /// With no device this returns MessageConstants.INVALID_TEMP in place of a reading.
        /// </summary>
        public int GetTemperature()
        {
            return m_connectedDevice?.GetTemperature() ?? MessageConstants.INVALID_TEMP;
        }

        /// <summary>
        /// Returns an empty dictionary in place of null when no device is connected.
        /// </summary>
        public Dictionary<string, string> GetWifiInfo()
        {
            return m_connectedDevice?.GetWifiInfo() ?? new Dictionary<string, string>();
        }

        public bool SetDeviceLocale(string countryCode, string timeZone)
        {
            return m_connectedDevice?.SetDeviceLocale(countryCode, timeZone) ?? false;
        }

        public ResponseCode EnableWifi()
        {
            return m_connectedDevice?.EnableWifi() ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode DisableWifi()
        {
            return m_connectedDevice?.DisableWifi() ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode EnableBluetooth()
        {
            return m_connectedDevice?.EnableBluetooth() ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode DisableBluetooth()
        {
            return m_connectedDevice?.DisableBluetooth() ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode SetWifi(string ssid, string psk)
        {
            return m_connectedDevice?.SetWifi(ssid, psk) ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode ForgetWifi(string ssid)
        {
            return m_connectedDevice?.ForgetWifi(ssid) ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        public ResponseCode ResetWifi()
        {
            return m_connectedDevice?.ResetWifi() ?? ResponseCode.DEVICE_DISCONNECTED;
        }

        /// <summary>
        /// Returns the mode that was active so the caller can pass it back to RestoreLogMode later.
        /// Throws when the mode cannot be read, which includes no device connected, or when
        /// disabling fails; a mode that is already disabled is left alone.
        /// </summary>
        public LogMode EnsureLogDisabled()
        {
            LogMode oldLogMode = GetLogMode();

            if (oldLogMode == LogMode.LOG_MODE_INVALID)
            {
                throw new ApplicationException("Error Getting the Log Mode");
            }

            if (oldLogMode != LogMode.LOG_MODE_DISABLED)
            {
                if (!SetLogMode(LogMode.LOG_MODE_DISABLED))
                {
                    throw new ApplicationException("Error Setting the Log Mode");
                }
            }

            return oldLogMode;
        }

        /// <summary>
        /// Only sets a mode that was really active before; INVALID and DISABLED need no restore, so
        /// nothing is sent for them.
        /// </summary>
        public void RestoreLogMode(LogMode oldLogMode)
        {
            if ((oldLogMode != LogMode.LOG_MODE_INVALID) && (oldLogMode != LogMode.LOG_MODE_DISABLED))
            {
                if (!SetLogMode(oldLogMode))
                {
                    throw new ApplicationException("Error Resetting the Log Mode");
                }
            }
        }

        /// <summary>
        /// On HOST_TIMEOUT it waits MODE_TIMEOUT_MS and reads handedness back; OK is returned only
        /// when the read value matches the request. A null read compares unequal, so HOST_TIMEOUT
        /// remains.
        /// </summary>
        public ResponseCode SetHandedness(byte handedness)
        {
            ResponseCode result = m_connectedDevice?.SetHandedness(handedness) ?? ResponseCode.DEVICE_DISCONNECTED;
            if (result == ResponseCode.HOST_TIMEOUT)
            {
                Logger.Debug("Retrying Handedness...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = (IsRightHanded() == (handedness == MessageConstants.HAND_RIGHT)) ? ResponseCode.OK : result;
            }
            return result;
        }

        /// <summary>
        /// Like every bool mode setter below, a failed set is followed by a one second pause and a
        /// read-back; the setter reports success when the mode now matches, and a null read counts
        /// as a mismatch.
        /// </summary>
        public bool SetClubMode(bool isClubEnabled)
        {
            bool result = m_connectedDevice?.SetClubMode(isClubEnabled) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Club Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetClubMode() == isClubEnabled;
            }
            return result;
        }

        public bool SetBootMode(bool bmImmediate)
        {
            bool result = m_connectedDevice?.SetBootMode(bmImmediate) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Boot Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetBootMode() == bmImmediate;
            }
            return result;
        }

        /// <summary>
        /// The device's numeric reply is mapped by ParsePuttMode; only HOST_TIMEOUT leads to the
        /// read-back check, and other codes are returned as they are.
        /// </summary>
        public ResponseCode SetPuttMode(bool enable)
        {
            uint? deviceResponse = m_connectedDevice?.SetPuttingMode(enable);
            ResponseCode result = ParsePuttMode(deviceResponse);
            if (result == ResponseCode.HOST_TIMEOUT)
            {
                Logger.Debug("Retrying Putt Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetPuttingModeEnabled() == enable ? ResponseCode.OK : result;
            }
            return result;
        }

        public bool SetAlignmentStickMode(bool enable)
        {
            bool result = m_connectedDevice?.SetAlignmentStickMode(enable) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Alignment Stick Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetAlignmentStickMode() == enable;
            }
            return result;
        }

        public bool SetApipaMode(bool enable)
        {
            bool result = m_connectedDevice?.SetApipaMode(enable) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Apipa Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetApipaMode() == enable;
            }
            return result;
        }

        public bool SetDhcpMonitorMode(bool enable)
        {
            bool result = m_connectedDevice?.SetDhcpMonitorMode(enable) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying DHCP Monitor Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetDhcpMonitor() == enable;
            }
            return result;
        }

        /// <summary>
        /// Turning the radio on waits 6.5 seconds more before the read-back, 7.5 seconds in all,
        /// because the radio is not ready sooner.
        /// </summary>
        public bool SetRadioMode(bool enable)
        {
            bool result = m_connectedDevice?.SetRadioMode(enable) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Radio Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);
                if (enable)
                {
                    Thread.Sleep(6500); //Radio turn on delay without host awareness
                }

                result = GetRadioMode() == enable;
            }
            return result;
        }

        public bool SetWideSpin(bool enable)
        {
            bool result = m_connectedDevice?.SetWidespinMode(enable) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Widespin Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetWideSpinMode() == enable;
            }
            return result;
        }

        /// <summary>
        /// The read-back success needs a non-null keyboard reply marked valid whose lock state
        /// equals the request.
        /// </summary>
        public bool SetKeyboardLock(bool locked)
        {
            bool result = m_connectedDevice?.SetKeyboardLock(locked) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Keyboard Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                KeyboardModeData response = GetKeyboardMode();
                result = response != null && response.IsDataValid && response.IsKeyboardLocked == locked;
            }
            return result;
        }

        /// <summary>
        /// Only HOST_TIMEOUT triggers the read-back. Leaving sleep mode adds 8.5 seconds to the one
        /// second pause, 9.5 seconds in all, before the state is read back.
        /// </summary>
        public ResponseCode SetSleepMode(bool enable)
        {
            ResponseCode result = m_connectedDevice?.SetSleepMode(enable) ?? ResponseCode.DEVICE_DISCONNECTED;
            if (result == ResponseCode.HOST_TIMEOUT)
            {
                Logger.Debug("Retrying Sleep Mode...");
                Thread.Sleep(MODE_TIMEOUT_MS);
                if (!enable)
                {
                    Thread.Sleep(8500); //Device exit sleep mode delay
                }
                result = GetSleepMode() == enable ? ResponseCode.OK : result;
            }
            return result;
        }

        /// <summary>
        /// The read-back compares the RF channel from the Wi-Fi status; a null status compares
        /// unequal and the setter reports failure.
        /// </summary>
        public bool SetWifiChannel(byte channel)
        {
            bool result = m_connectedDevice?.SetWifiChannel(channel) ?? false;
            if (!result)
            {
                Logger.Debug("Retrying Wifi Channel...");
                Thread.Sleep(MODE_TIMEOUT_MS);

                result = GetWifiStatus()?.rf_channel == channel;
            }
            return result;
        }

        /// <summary>
        /// Sends msgs pings of the given size one at a time. For msgs 3 with the second ping
        /// failing, SentMsgs is 3, FailedMsgs 1 and ResponseCode ERROR; with msgs 0 the result is
        /// OK with zero counts.
        /// </summary>
        public PingData VariablePing(int bytes, int msgs)
        {
            var pingResult = new PingData()
            {
                TotalMsgs = msgs,
                ResponseCode = ResponseCode.OK,
                SentMsgs = 0,
                FailedMsgs = 0
            };

            for (var i = 0; i < msgs; ++i)
            {
                Logger.LogAndPrintMessage(".");
                var res = m_connectedDevice?.Ping(bytes);
                ++pingResult.SentMsgs;

                // A null result means no device is connected; that ping counts as sent and failed
                // and the loop stops at once.
                if (res == null)
                {
                    pingResult.ResponseCode = ResponseCode.DEVICE_DISCONNECTED;
                    ++pingResult.FailedMsgs;
                    break;
                }

                // A failed ping sets ERROR but the loop goes on, so later pings are still counted.
                if (res.Value == false)
                {
                    ++pingResult.FailedMsgs;
                    pingResult.ResponseCode = ResponseCode.ERROR;
                }
            }

            return pingResult;
        }

        /// <summary>
        /// Maps the device's putt mode reply to a ResponseCode: 1 is OK, 3 is NO_CHANGE, 2 is
        /// INVALID_PARAM, MODE_FAILED is HOST_TIMEOUT, null is DEVICE_DISCONNECTED, and any other
        /// value is ERROR.
        /// </summary>
        private ResponseCode ParsePuttMode(uint? response)
        {
            if (response == null)
            {
                return ResponseCode.DEVICE_DISCONNECTED;
            }
            else if (response == 1u)
            {
                return ResponseCode.OK;
            }
            else if (response == 3u)
            {
                return ResponseCode.NO_CHANGE;
            }
            else if (response == 2u)
            {
                return ResponseCode.INVALID_PARAM;
            }
            else if (response == MessageConstants.MODE_FAILED)
            {
                return ResponseCode.HOST_TIMEOUT;
            }
            return ResponseCode.ERROR;
        }

        /// <summary>
        /// Runs on the device's event thread. The event is signalled even when no data came, so the
        /// waiting SaveLastShotAsync wakes up and finds the valid flag still false.
        /// </summary>
        private void ShotDataHandler(object sender, SavedShotArgs args)
        {
            Logger.Debug("ShotDataHandler");
            this.m_shot_data = args?.Data;
            if (m_shot_data != null)
            {
                m_shot_data_valid = true;
            }
            m_shot_received_evt.Set();
        }

        /// <summary>
        /// Stores the picture, even a null one, before signalling, so the awaiting picture method
        /// reads it as soon as its wait ends.
        /// </summary>
        private void PicDataHandler(object sender, GetPictureArgs args)
        {
            Logger.Debug("PicDataHandler");
            m_lastPicture = args?.Data;
            m_pic_received_evt.Set();
        }

        /// <summary>
        /// Stores the result before signalling so SendNewFwFile reads this response once its wait
        /// returns; a missing argument becomes ERROR.
        /// </summary>
        private void FwUpgradeComplete(object sender, FwUpgradeArgs e)
        {
            m_fw_response = e?.Response ?? ResponseCode.ERROR;
            Logger.Debug($"Got Fw Upgrade Response in Device Proxy with code {e?.Response}");
            m_fw_complete_evt.Set();
        }

        /// <summary>
        /// Stores the file before signalling the event GetLogFileAsync waits on.
        /// </summary>
        private void LogFileHandler(object sender, GetLogFileArgs e)
        {
            m_log_file = e.Data;

            Logger.Debug($"Got Log file in Device Proxy");
            m_log_file_evt.Set();
        }

        private void DeviceAssertionHandler(object sender, DeviceAssertedArgs e)
        {
            lock (m_deviceAssertions) m_deviceAssertions.Add(e.Data);
            Logger.Debug($"Got Device Assertion in Device Proxy with code {e?.Data.Code}");
        }

        /// <summary>
        /// Splits data into 16-byte rows with a shorter last row. 40 bytes gives (40 + 15) / 16 = 3
        /// rows of 16, 16 and 8 bytes; empty data gives no rows.
        /// </summary>
        private static List<byte[]> Chunk(byte[] data)
        {
            const int chunkSize = 16;

            var chunkNumber = (data.Length + chunkSize - 1) / chunkSize;
            var chunks = new List<byte[]>();
            for (int i = 0; i < chunkNumber; ++i)
            {
                var startInd = i * chunkSize;
                var dataSize = Math.Min(data.Length - startInd, chunkSize);
                var chunk = new byte[dataSize];

                Array.Copy(data, startInd, chunk, 0, dataSize);
                chunks.Add(chunk);
            }
            return chunks;
        }

        /// <summary>
        /// Logs a message no other handler took, as a hex message ID and its payload in hex rows of
        /// 16 bytes.
        /// </summary>
        private void UnknownMessageHandler(object sender, Message e)
        {
            var messageIdHex = Convert.ToString(e.Type(), 16);
            int msgSize = (int)e.SizeFromHeader();
            // The payload runs from the end of the header for the size stated in the header; the
            // range copies those bytes into a new array.
            var chunks = Chunk(e.Data()[Message.HeaderSize..(Message.HeaderSize + msgSize)]);

            StringBuilder builder = new StringBuilder();
            builder.Append("Received unknown message:\nid: ");
            builder.Append(messageIdHex);
            builder.Append("\ndata:\n");
            foreach (var chunkRow in chunks)
            {
                // BitConverter gives pairs such as 0A-1B; removing the dashes makes each 16-byte
                // row 32 hex characters.
                var hexSingleLine = BitConverter.ToString(chunkRow).Replace("-", string.Empty);
                builder.Append(hexSingleLine);
                builder.Append('\n');
            }
            Logger.Debug(builder.ToString());
        }

        /// <summary>
        /// Maps the generic enabled and disabled constants to true and false; null input or any
        /// other value gives null.
        /// </summary>
        private static bool? ConvertNullableMode(byte? input)
        {
            if (input == MessageConstants.MODE_ENABLED) return true;
            if (input == MessageConstants.MODE_DISABLED) return false;
            return null;
        }
    }
}

/*
 * Drives a remote device over a request/response message protocol, with subclasses supplying the
 * link through Send, IsConnected and Refresh. Each public getter or setter goes through
 * SendRequest, which sends one message and then polls for about 5 s. During that wait Process
 * stores the reply in a field and sets requestCompleted_, so only one request can be outstanding
 * at a time. Incoming bytes enter DataReceivedHandler, which reassembles messages and decrypts
 * flagged ones before Process dispatches them to stored results or events. A background ping loop
 * watches for silence, sends pings, closes and reconnects; long commands pause it through
 * LongCmdTimeout until a completion event or the timeout restarts it. ValidateDH combines a
 * public-key exchange, LicenseAPI calls and an unlock message to validate the device.
 */
using DeviceInterfaceLib.Helpers;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Security.Cryptography;

namespace DeviceInterfaceLib.Networking
{
    public abstract class Device
    {
        /// <summary>
        /// Called only by the ping loop while the link reads as down, just before each Connect
        /// attempt. Returning false skips Connect for that pass and counts as one of the 30 failed
        /// attempts the loop allows.
        /// </summary>
        protected internal abstract bool Refresh();

        /// <summary>
        /// Handshake flag shared by SendRequest and Process. SendRequest clears it before sending
        /// and polls it; Process sets it when a reply it recognises arrives. While it is false, any
        /// new SendRequest or SendMessage returns at once without sending anything.
        /// </summary>
        private volatile bool requestCompleted_ = true;
        /// <summary>
        /// Cleared by Process for an unrecognised message type, or by SendRequest when the device
        /// reports the sent type as not supported. Either way the SendRequest polling loop stops
        /// early and the request returns false.
        /// </summary>
        private volatile bool commandSupported_ = true;
        /// <summary>
        /// Message ID taken from the device's not-supported reply. SendRequest compares it with the
        /// type it sent and puts it back to INVALID_MSG_ID after a match, so the same report is not
        /// counted twice.
        /// </summary>
        private volatile ushort unsupportedMsgId_ = (ushort)MessageType.INVALID_MSG_ID;
        private volatile bool pingGood_ = true;
        /// <summary>
        /// Set by Process for every incoming message and cleared by the ping loop on each tick.
        /// This lets the loop tell whether anything at all arrived since its previous 100 ms tick.
        /// </summary>
        private volatile bool isLive_ = true;
        /// <summary>
        /// Set by Disconnect and the finalizer; it stops the ping loop and blocks its reconnect
        /// attempts. Connect clears it again.
        /// </summary>
        private volatile bool closing_ = false;
        /// <summary>
        /// Guards Connect so its setup runs once per logical connection; CloseProtocol clears it,
        /// allowing the next Connect to run the full setup again.
        /// </summary>
        private volatile bool connected_ = false;
        /// <summary>
        /// True while a long command owns the link. The ping loop exits as soon as it sees the
        /// flag; StartPingLoop clears it.
        /// </summary>
        private volatile bool processingLongCmd_ = false;
        private volatile bool rightHanded_ = true;
        /// <summary>
        /// While set, Process hands the next incoming message, of any type, to SendMessage as its
        /// raw response instead of dispatching it.
        /// </summary>
        private volatile bool sendingRawMessage_ = false;
        private volatile bool isPuttingEnabled_ = false;
        private volatile bool setTrackModeSuccess_ = false;
        /// <summary>
        /// Starts at 2, the value SetClubMode treats as failure.
        /// </summary>
        private volatile uint setClubModeResult_ = 2;
        private volatile uint setPuttingModeResult_ = 2;
        private volatile int temperature_ = MessageConstants.INVALID_TEMP;
        private volatile bool clubModeEnabled_ = false;
        /// <summary>
        /// These mode bytes start as MODE_FAILED, and each matching Get method puts its byte back
        /// to MODE_FAILED before asking. A request that gets no reply therefore returns MODE_FAILED
        /// rather than an earlier reading.
        /// </summary>
        private volatile byte isApipaEnabled_ = MessageConstants.MODE_FAILED;
        private volatile byte isSleepEnabled_ = MessageConstants.MODE_FAILED;
        private volatile byte isWideSpinEnabled_ = MessageConstants.MODE_FAILED;
        private volatile byte isBootModeImmediate_ = MessageConstants.MODE_FAILED;
        private volatile byte isDhcpMonEnabled_ = MessageConstants.MODE_FAILED;
        private volatile byte isRadioEnabled_ = MessageConstants.MODE_FAILED;
        private volatile byte isAlignmentStickEnabled_ = MessageConstants.MODE_FAILED;
        private volatile bool variablePingGood_;
        private bool isDev_ = false;
        /// <summary>
        /// Number of 50 ms polls that SendRequest makes, so a request waits about 5 s in all. The
        /// ping loop also uses this value as its sleep tick, in milliseconds (100).
        /// </summary>
        private const int RequestAttempts_ = 100;
        /// <summary>
        /// Milliseconds of silence after which the ping loop sends a ping: 120 ticks of 100 ms.
        /// </summary>
        private const int pingMillisecs_ = 12000;
        /// <summary>
        /// Milliseconds of silence after which the ping loop closes the protocol. With pings due at
        /// 12 s and 24 s, the close comes at about 35 s if nothing at all is received.
        /// </summary>
        private const int pingFailureTimeMillisecs_ = 35000;
        private volatile DeviceInterfaceLib.Constants.ResponseCode isDevCode_ = ResponseCode.ERROR;
        public DeviceInfo Info { get; private set; } = new DeviceInfo();

        private Thread pinger_;
        /// <summary>
        /// Set by the ping thread itself under pingLock_ and cleared when that thread exits.
        /// StartPingLoop only creates a new thread while this is false.
        /// </summary>
        protected internal volatile bool pingThreadExists_ = false;
        private readonly object pingLock_ = new object();
        private Task longCmdTask_;
        private volatile DeviceInterfaceLib.Constants.LogMode logMode_ = LogMode.LOG_MODE_INVALID;
        /// <summary>
        /// Filled by Process from the key-exchange reply. GetDeviceKeyExchange sets it to null
        /// first, so null afterwards means the device did not answer.
        /// </summary>
        private DeviceInterfaceLib.Messages.GetDeviceKeyExchangeResponse getDeviceKeyExchangeResponse_;
        /// <summary>
        /// Reply captured for SendMessage while sendingRawMessage_ is set.
        /// </summary>
        private DeviceInterfaceLib.Messages.Message rawResponse_;
        private volatile DeviceInterfaceLib.Messages.UnlockDeviceResponse.AppKeyStatus appKeyStatus_ = DeviceInterfaceLib.Messages.UnlockDeviceResponse.AppKeyStatus.FAILED;
        private volatile DeviceInterfaceLib.Messages.UnlockDeviceResponse.LocaleStatus localeStatus_ = DeviceInterfaceLib.Messages.UnlockDeviceResponse.LocaleStatus.FAILED;
        private volatile float daysLeft_ = 0;
        /// <summary>
        /// Unlock status from the last DHUnlockResponse. ValidateDH sets it to null before sending,
        /// so null afterwards means no reply arrived.
        /// </summary>
        private volatile DHLockStatus dhResponse_ = null;
        private volatile Constants.ResponseCode lastShotCode_ = ResponseCode.ERROR;
        /// <summary>
        /// Replaced by each LongCmdTimeout call. Canceling it ends the pending delay, which keeps
        /// that timer from restarting the ping loop.
        /// </summary>
        private CancellationTokenSource longCmdCancel_ = new CancellationTokenSource();
        private VersionData version_ = new VersionData();
        private volatile DeviceInterfaceLib.Constants.ResponseCode dspResponse_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setHandednessResult_ = ResponseCode.ERROR;
        private DeviceInterfaceLib.Structures.AltimeterData altimeter_ = new AltimeterData();
        private DeviceInterfaceLib.Structures.HitZoneData hitZone_ = new HitZoneData();
        private DeviceInterfaceLib.Structures.TrackingStatus trackingStatus_ = new TrackingStatus();
        private volatile ResetData resetValue_ = new ResetData();
        private WifiStatusData wifi_ = new WifiStatusData();
        Dictionary<string, string> wifiInfo_ = new Dictionary<string, string>();
        ErrorCodesData errorCodes_ = new ErrorCodesData();
        AccelerometerData accelerometer_ = new AccelerometerData();
        LedCalData ledCalData_ = new LedCalData();
        DeviceDocketData docketInfo_ = new DeviceDocketData();
        UsageData usage_ = new UsageData();
        OpenConnectionsData openConns_ = new OpenConnectionsData();
        KeyboardModeData keyboardMode_ = new KeyboardModeData();
        private volatile DeviceInterfaceLib.Constants.ResponseCode setBootModeCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setASModeCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setApipaModeCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setDhcpMonCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setRadioCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setSleepCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setWidespinCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setKeyboardLockCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setWifiCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setCommConfigCode_ = ResponseCode.ERROR;
        private volatile DeviceInterfaceLib.Constants.ResponseCode setDeviceLocaleCode_ = ResponseCode.ERROR;
        TrackerStatusData trackerData_ = new TrackerStatusData();
        /// <summary>
        /// Random payload of the last variable ping, kept so that Process can compare the echoed
        /// reply with it.
        /// </summary>
        byte[] pingSentBytes_ = new byte[1];
        private BatteryInfo batteryInfo_ = new BatteryInfo();
        private BatteryReset batteryReset_ = new BatteryReset();
        /// <summary>
        /// Device public key received in the key exchange. Null means no exchange has completed for
        /// the current key pair, so ExchangePublicKeys sends the host key again.
        /// </summary>
        private volatile byte[] devicePublicKey_;
        /// <summary>
        /// Host key pair. Connect replaces it and clears devicePublicKey_, so each logical
        /// connection runs a fresh exchange before its first encrypted call.
        /// </summary>
        private KeyExchangeAndAesWrapper.EcDiffieHellman diffieHellman = new KeyExchangeAndAesWrapper.EcDiffieHellman();
        /// <summary>
        /// Filled from DHGetDeviceSignatureResponse. GetSignature sets it to null first, so a
        /// missing reply yields null.
        /// </summary>
        private byte[] signature_ = new byte[0];
        /// <summary>
        /// Receive buffer holding bytes not yet formed into a whole message. DataReceivedHandler
        /// appends each chunk to it and cuts complete messages from its front.
        /// </summary>
        private byte[] dataBuild_ = new byte[0];

        public Device(DeviceInfo info)
        {
            Info = info;
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected. Like Disconnect, it sets
        /// closing_ so the ping loop stops, then runs CloseProtocol, which raises OnDisconnect.
        /// </summary>
        ~Device()
        {
            closing_ = true;
            CloseProtocol();
        }

        protected virtual void BallLaunchReceived(BallLaunchArgs e)
        {
            OnBallLaunch?.Invoke(this, e);
        }

        protected virtual void SpinDataReceived(SpinDataArgs e)
        {
            OnSpinData?.Invoke(this, e);
        }

        protected virtual void ClubDataReceived(ClubDataArgs e)
        {
            OnClubData?.Invoke(this, e);
        }

        protected virtual void ConnectReceived(EventArgs e)
        {
            OnConnect?.Invoke(this, e);
        }

        /// <summary>
        /// The log line is written only when a handler is subscribed, so with no subscribers a
        /// disconnect leaves no trace in the log.
        /// </summary>
        protected virtual void DisconnectReceived(EventArgs e)
        {
            if (OnDisconnect != null)
            {
                Logger.LogAndPrintLine("DEVICE: Device disconnected: " + Serial + " - " + ConnectionType.ToString());
                OnDisconnect.Invoke(this, e);
            }
        }

        protected virtual void StatusDataReceived(StatusDataArgs e)
        {
            OnStatusData?.Invoke(this, e);
        }

        protected virtual void PuttBallLaunch(PuttBallLaunchArgs e)
        {
            OnPuttBallLaunch?.Invoke(this, e);
        }

        protected virtual void PuttBallData(PuttBallDataArgs e)
        {
            OnPuttBallData?.Invoke(this, e);
        }

        protected virtual void PuttDownSwingData(PuttDownSwingDataArgs e)
        {
            OnPuttDownSwingData?.Invoke(this, e);
        }

        /// <summary>
        /// Shot data ends a GetLatestShot wait. Canceling the long-command timer restarts the ping
        /// loop now instead of after the full timeout.
        /// </summary>
        protected virtual void SaveShotData(SavedShotArgs e)
        {
            OnShotData?.Invoke(this, e);
            CancelLongCmd();
        }

        /// <summary>
        /// The upgrade result ends the pause started by UpgradeFw, so pinging resumes at once.
        /// </summary>
        protected virtual void FwUpgradeComplete(FwUpgradeArgs e)
        {
            OnFwUpgradeComplete?.Invoke(this, e);
            CancelLongCmd();
        }

        /// <summary>
        /// Here the timer is canceled before the handlers run, so pinging has already restarted
        /// while subscribers handle the picture.
        /// </summary>
        protected virtual void GotPicData(GetPictureArgs e)
        {
            CancelLongCmd();
            OnPictureData?.Invoke(this, e);
        }

        /// <summary>
        /// Raised for every log reply, including partial ones; each call also restarts pinging.
        /// </summary>
        private void GotLogFile(GetLogFileArgs log)
        {
            OnLogFile?.Invoke(this, log);
            CancelLongCmd();
        }

        private void GotDeviceAssertion(DeviceAssertedArgs assertion)
        {
            OnDeviceAsserted?.Invoke(this, assertion);
        }

        private void GotUnknownMessage(Message message)
        {
            OnUnknownMessageReceived?.Invoke(this, message);
        }

        /// <summary>
        /// Cancels any pending long-command timer and restarts pinging. SendRequest calls this
        /// before every send, so starting any request also ends a long-command pause.
        /// </summary>
        public void CancelLongCmd()
        {
            longCmdCancel_.Cancel();
            StartPingLoop();
        }

        public event EventHandler<BallLaunchArgs> OnBallLaunch;
        public event EventHandler<PuttBallLaunchArgs> OnPuttBallLaunch;
        public event EventHandler<PuttBallDataArgs> OnPuttBallData;
        public event EventHandler<SpinDataArgs> OnSpinData;
        public event EventHandler<ClubDataArgs> OnClubData;
        public event EventHandler<PuttDownSwingDataArgs> OnPuttDownSwingData;
        public event EventHandler<EventArgs> OnConnect;
        public event EventHandler<EventArgs> OnDisconnect;
        public event EventHandler<StatusDataArgs> OnStatusData;
        public event EventHandler<SavedShotArgs> OnShotData;
        public event EventHandler<GetPictureArgs> OnPictureData;
        public event EventHandler<FwUpgradeArgs> OnFwUpgradeComplete;
        public event EventHandler<GetLogFileArgs> OnLogFile;
        public event EventHandler<DeviceAssertedArgs> OnDeviceAsserted;
        public event EventHandler<Message> OnUnknownMessageReceived;

        public string Name { get { return Info.Name; } }
        public string Serial { get { return Info.Serial; } }
        public string Model { get { return Info.Model; } }
        public string Date { get { return Info.Date; } }
        public VersionData Firmware { get { return Info.Firmware; } }
        public string Hardware { get { return Info.Hardware; } }
        public string Locale { get { return Info.Locale; } }
        public ConnectType ConnectionType { get { return Info.ConnectionType; } }

        public virtual bool Connect()
        {
            if (!connected_)
            {
                closing_ = false;
                connected_ = true;
                // A new key pair together with a null device key forces a fresh public-key
                // exchange on the next encrypted call or validation.
                diffieHellman = new KeyExchangeAndAesWrapper.EcDiffieHellman();
                devicePublicKey_ = null;

                // StartPingLoop also clears processingLongCmd_. If the loop thread already exists,
                // as when the loop itself calls Connect to reconnect, no second thread is made.
                StartPingLoop();
                ConnectReceived(new EventArgs());
                // Sent without waiting for a reply. When the version reply arrives, Process stores
                // it and updates Info.Firmware.
                Send(new GetVersionMessage());

                Logger.Debug("DEVICE: Logical Connection to " + Serial + " - " + ConnectionType.ToString() + " successful!");
            }
            else
            {
                Logger.Debug(Serial + " - " + ConnectionType.ToString() + " already connected.");
            }

            // Returns true on both branches, so in the ping loop a reconnect succeeds whenever
            // Refresh does.
            return true;
        }

        public DeviceValidationStatus Validate()
        {
            return ValidateDH();
        }

        /// <summary>
        /// Validation runs in this order: key exchange, app-key encryption, device signature
        /// (preceded by a LicenseAPI session for models outside the listed three), docket from
        /// LicenseAPI sent to the device, then the DHUnlock request. The unlock reply decides the
        /// returned status, and any exception yields Error.
        /// </summary>
        internal DeviceValidationStatus ValidateDH()
        {
            try
            {
                // For the three listed models a new key pair is made on every validation, so the
                // exchange below always runs. Other models reuse the keys from Connect if those
                // were already exchanged.
                if (Info.Model == "GCQ100" || Info.Model == "GCQ200" || Info.Model == "GCH100")
                {
                    diffieHellman = new KeyExchangeAndAesWrapper.EcDiffieHellman();
                    devicePublicKey_ = null;
                }

                var hostKey = diffieHellman.GetPublicKeyBytes();
                var deviceKey = ExchangePublicKeys(hostKey);
                // The encrypted app key is used twice: for the signature request and for the
                // unlock message at the end.
                var encAppKey = diffieHellman.EncryptGCQ(deviceKey, Encoding.ASCII.GetBytes(DeviceManager.AppKey_));

                string sessionID_ = "";
                byte[] signature = null;
                LicenseAPI licenseApi = new LicenseAPI();
                if (Info.Model != "GCQ100" && Info.Model != "GCQ200" && Info.Model != "GCH100")
                {
                    // If the device does not answer, dekeResponse is null. Reading its fields then
                    // throws inside the try below, which treats it as a failed DeviceKeyExchange
                    // and returns Error.
                    var dekeResponse = GetDeviceKeyExchange();

                    bool dekeSuccess = false;
                    string jsonResponse = "";
                    sessionID_ = "";
                    try
                    {
                        dekeSuccess = licenseApi.DeviceKeyExchange(dekeResponse.DeviceID, dekeResponse.PLDeviceID, dekeResponse.Json, ref jsonResponse);
                    }
                    catch (Exception e)
                    {
                        dekeSuccess = false;
                        Logger.Debug("base.Connect: DeviceKeyExchange Exception: " + e);
                    }

                    if (dekeSuccess)
                    {
                        // On success jsonResponse carries the session id. The device signs it, and
                        // PlmValidateDevice needs it again further on.
                        sessionID_ = jsonResponse;
                        Logger.Debug(String.Format("base.Connect: DeviceKeyExchange succeeded: sessionID_.Length={0}", sessionID_.Length));
                        signature = GetSignature(encAppKey, sessionID_);
                    }
                    else
                    {
                        Logger.Debug("base.Connect: DeviceKeyExchange FAILED: " + jsonResponse);
                        return DeviceValidationStatus.Error;
                    }
                }
                else
                {
                    signature = GetSignature(encAppKey, null);
                }


                // Null means the signature request got no reply, because GetSignature clears
                // signature_ before asking.
                if (signature == null)
                {
                    return DeviceValidationStatus.Error;
                }

                byte[] docket = null;
                if (Info.Model != "GCQ100" && Info.Model != "GCQ200" && Info.Model != "GCH100")
                {
                    // For these models the signature travels base64-encoded to PlmValidateDevice,
                    // and the docket comes back base64-encoded too.
                    var signatureToken = Convert.ToBase64String(signature);
                    var docketToken = licenseApi.PlmValidateDevice(signatureToken, sessionID_);
                    docket = Convert.FromBase64String(docketToken);
                }
                else
                {
                    // The listed models receive the docket as hex text, which is turned into bytes
                    // here.
                    docket = LicenseAPI.hexToBinary(licenseApi.ValidateDevice(signature, DeviceManager.AppKey_, Info.Name));
                }

                // A null or empty docket is not sent, but the unlock request below still goes out.
                if (docket != null && docket.Length > 0)
                {
                    DeviceDocketMessage docketMessage = new DeviceDocketMessage();
                    docketMessage.SetDocket(docket);
                    // Sent without waiting for a reply.
                    Send(docketMessage);
                }

                // Cleared so that, after SendRequest returns, null can only mean no
                // DHUnlockResponse arrived within the wait.
                dhResponse_ = null;
                DHUnlockMessage message = new DHUnlockMessage();
                message.SetAppKey(encAppKey);
                SendRequest(message);

                // The checks run in order, so an invalid app key is reported even when the locale
                // or the day count is also bad. A DaysRemaining of 0 already counts as expired.
                if (dhResponse_ == null)
                {
                    return DeviceValidationStatus.FailedToCommunicate;
                }
                else if (!dhResponse_.IsAppKeyValid)
                {
                    return DeviceValidationStatus.ApplicationInvalid;
                }
                else if (!dhResponse_.IsLocaleValid)
                {
                    return DeviceValidationStatus.LocaleInvalid;
                }
                else if (dhResponse_.DaysRemaining <= 0)
                {
                    return DeviceValidationStatus.GeolocationExpired;
                }
                else
                {
                    return DeviceValidationStatus.Successful;
                }
            }
            catch (Exception e)
            {
                // Any exception becomes Error, whether it comes from the LicenseAPI calls, base64
                // or hex decoding, or message building.
                Logger.LogAndPrintLine("DEVICE: Validation Exception: " + e.Message);
                return DeviceValidationStatus.Error;
            }
        }

        /// <summary>
        /// closing_ is set before CloseProtocol, so the ping loop, which checks it, neither retries
        /// the connection nor keeps running.
        /// </summary>
        public virtual void Disconnect()
        {
            if (IsConnected())
            {
                Logger.Debug("DEVICE: " + Serial + " - " + ConnectionType.ToString() + " has disconnected.");
            }
            closing_ = true;
            CloseProtocol();
        }

        /// <summary>
        /// The base always reports disconnected; the ping loop treats false as a lost link and
        /// tries to reconnect.
        /// </summary>
        public virtual bool IsConnected()
        {
            return false;
        }

        public override string ToString()
        {
            return Name + "\n" +
                Serial + "\n" +
                Model + "\n" +
                Date + "\n" +
                Hardware + "\n" +
                Firmware?.ToString() + "\n" +
                ConnectionType.ToString() + "\n";
        }

        /// <summary>
        /// Sends an arbitrary message and returns the first message received afterwards, whatever
        /// its type. It returns null if a request is already running or nothing arrives within
        /// about 5 s.
        /// </summary>
        public Message SendMessage(Message message)
        {
            if (requestCompleted_ == false)
            {
                return null;
            }

            // Set before sending so that Process captures the reply instead of dispatching it, and
            // cleared on both paths. While it is set, device pings and events are not handled.
            sendingRawMessage_ = true;
            if (SendRequest(message))
            {
                sendingRawMessage_ = false;
                return rawResponse_;
            }
            else
            {
                sendingRawMessage_ = false;
                return null;
            }
        }

        /// <summary>
        /// Null means no reply came; otherwise the value is the dev flag read from
        /// GetDeviceInfoExResponse.
        /// </summary>
        public bool? IsDev()
        {
            if (SendRequest(new GetDeviceInfoExMessage()))
            {
                return isDev_;
            }
            return null;
        }

        /// <summary>
        /// With no reply, a new default object is returned instead of the cached one.
        /// </summary>
        public TrackerStatusData GetTrackerStatus()
        {
            if (SendRequest(new GetTrackerStatusMessage()))
            {
                return trackerData_;
            }
            return new TrackerStatusData();
        }

        /// <summary>
        /// IsValid is cleared on the cached object first. On a reply, Process replaces openConns_
        /// with a new object, so a timeout returns the old object marked invalid. Callers still
        /// holding that old object see its flag change.
        /// </summary>
        public OpenConnectionsData GetOpenConnections()
        {
            openConns_.IsValid = false;
            SendRequest(new GetOpenConnectionsMessage());
            return openConns_;
        }

        public UsageData GetUsageData()
        {
            usage_.IsValid = false;
            SendRequest(new GetUsageDataMessage());
            return usage_;
        }

        public bool IsRightHanded()
        {
            SendRequest(new GetHandednessMessage());
            return rightHanded_;
        }

        /// <summary>
        /// True only if a reply arrived and its PingGood check passed.
        /// </summary>
        public bool Ping()
        {
            return SendRequest(new PingMessage()) && pingGood_;
        }

        /// <summary>
        /// Sends number_of_bytes random bytes; the reply must report success and echo the same
        /// bytes. The payload stays in pingSentBytes_ so Process can compare the echo with it.
        /// </summary>
        public bool Ping(int number_of_bytes)
        {
            pingSentBytes_ = new byte[number_of_bytes];
            Random rnd = new Random();
            rnd.NextBytes(pingSentBytes_);
            if (SendRequest(new VariablePingMessage((uint)pingSentBytes_.Length, pingSentBytes_)))
            {
                return variablePingGood_;
            }
            else
            {
                Logger.Debug("DEVICE: Variable Ping timed out");
                return false;
            }
        }

        /// <summary>
        /// Returns true once the request has been attempted and the timer started. The real outcome
        /// arrives later through OnFwUpgradeComplete, and the ping loop stays paused for up to
        /// wait_time_sec meanwhile.
        /// </summary>
        internal bool UpgradeFw(byte[] fileBytes, FirmwareFileTypes file_type, int wait_time_sec)
        {
            SendRequest(new NewFwMessage(fileBytes, file_type));
            LongCmdTimeout(wait_time_sec);
            return true;
        }

        /// <summary>
        /// SendRequest waits for the status reply; then the ping loop pauses for up to timeout_sec
        /// while the shot itself arrives as a separate message. That message raises OnShotData and
        /// restarts pinging. The status is returned right away, not after the timeout.
        /// </summary>
        public ResponseCode GetLatestShot(byte shot_type, int timeout_sec = 80)
        {
            SendRequest(new SaveLastShotMessage(shot_type));

            LongCmdTimeout(timeout_sec);

            return lastShotCode_;
        }

        /// <summary>
        /// Sent without waiting for a reply.
        /// </summary>
        public void SetAutoShotSaveMode(bool mode)
        {
            Send(new SetAutoShotSaveMessage(mode));
        }

        public VersionData GetVersion()
        {
            SendRequest(new GetVersionMessage());
            return version_;
        }

        /// <summary>
        /// Process replaces wifi_ and completes the request only when the reply reports success. A
        /// failure reply therefore also ends as a 5 s timeout, with is_valid still false.
        /// </summary>
        public WifiStatusData GetWifiStatus()
        {
            wifi_.is_valid = false;
            SendRequest(new GetWifiStatusMessage());
            return wifi_;
        }

        public AltimeterData GetAltimeter()
        {
            altimeter_.IsDataValid = false;
            SendRequest(new GetAltimeterMessage());
            return altimeter_;
        }

        /// <summary>
        /// Validity is decided here: false first, then true on the object Process stored, but only
        /// if the reply came in time.
        /// </summary>
        public BatteryInfo GetBatteryInfo()
        {
            batteryInfo_.IsDataValid = false;
            if (SendRequest(new GetBatteryInfoMessage()))
            {
                batteryInfo_.IsDataValid = true;
            }
            return batteryInfo_;
        }

        public BatteryReset GetBatteryResetInfo()
        {
            batteryReset_.IsDataValid = false;
            if (SendRequest(new ResetBatteryMessage()))
            {
                batteryReset_.IsDataValid = true;
            }
            return batteryReset_;
        }

        public HitZoneData GetHitZoneData()
        {
            SendRequest(new GetHitZoneMessage());
            return hitZone_;
        }

        /// <summary>
        /// Returns 0 or 1 from the reply, or MODE_FAILED when there was no reply.
        /// </summary>
        public byte GetPuttingMode()
        {
            if (SendRequest(new GetPuttingModeMessage()))
                return Convert.ToByte(isPuttingEnabled_);
            else
                return MessageConstants.MODE_FAILED;
        }

        /// <summary>
        /// Resetting the cached byte first makes a missing reply return MODE_FAILED instead of an
        /// earlier reading; the other mode getters below follow the same pattern.
        /// </summary>
        internal byte GetAlignmentStickMode()
        {
            isAlignmentStickEnabled_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetAlignmentStickModeMessage());
            return isAlignmentStickEnabled_;
        }

        internal byte GetApipaMode()
        {
            isApipaEnabled_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetApipaModeMessage());
            return isApipaEnabled_;
        }

        internal byte GetBootMode()
        {
            isBootModeImmediate_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetBootModeMessage());
            return isBootModeImmediate_;
        }

        internal byte GetDhcpMon()
        {
            isDhcpMonEnabled_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetDhcpMonitorMessage());
            return isDhcpMonEnabled_;
        }

        internal byte GetRadioMode()
        {
            isRadioEnabled_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetRadioModeMessage());
            return isRadioEnabled_;
        }

        internal byte GetSleepMode()
        {
            isSleepEnabled_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetSleepModeMessage());
            return isSleepEnabled_;
        }

        internal byte GetWideSpinMode()
        {
            isWideSpinEnabled_ = MessageConstants.MODE_FAILED;
            SendRequest(new GetWidespinModeMessage());
            return isWideSpinEnabled_;
        }

        /// <summary>
        /// A fresh object is made on every call, so a missing reply returns default values.
        /// </summary>
        internal KeyboardModeData GetKeyboardMode()
        {
            keyboardMode_ = new KeyboardModeData();
            SendRequest(new GetKeyboardModeMessage());
            return keyboardMode_;
        }

        /// <summary>
        /// Returns null when the device does not answer.
        /// </summary>
        internal GetDeviceKeyExchangeResponse GetDeviceKeyExchange()
        {
            getDeviceKeyExchangeResponse_ = null;
            GetDeviceKeyExchangeMessage message = new GetDeviceKeyExchangeMessage();
            SendRequest(message);
            return getDeviceKeyExchangeResponse_;
        }

        /// <summary>
        /// The exchange runs once per key pair; later calls return the stored key without sending
        /// anything. With no reply, null comes back and the next call tries again.
        /// </summary>
        internal byte[] ExchangePublicKeys(byte[] hostKey)
        {
            if (devicePublicKey_ == null)
            {
                HostPublicKeyMessage message = new HostPublicKeyMessage();
                message.SetKey(hostKey);
                SendRequest(message);
            }
            return devicePublicKey_;
        }

        /// <summary>
        /// The session id is added only when one is given. Null comes back if no signature reply
        /// arrives.
        /// </summary>
        internal byte[] GetSignature(byte[] encAppKey, string sessionId)
        {
            signature_ = null;
            DHGetDeviceSignatureMessage message = new DHGetDeviceSignatureMessage();
            message.SetAppKey(encAppKey);
            if (sessionId != null)
                message.SetSessionID(sessionId);
            SendRequest(message);
            return signature_;
        }

        /// <summary>
        /// Success needs both a reply and a Result of 1 inside it.
        /// </summary>
        public bool ResetDevice()
        {
            return SendRequest(new ResetDeviceMessage()) && (resetValue_.Result == 1);
        }

        public bool SetClubMode(bool isClubEnabled)
        {
            SetClubModeMessage message = new SetClubModeMessage();
            message.IsClubEnabled = isClubEnabled;
            return SendRequest(message) && (setClubModeResult_ != 2);
        }

        /// <summary>
        /// Unlike most of the setters here, any reply code other than ERROR counts as success.
        /// </summary>
        public bool SetBootMode(bool bmImmediate)
        {
            SetBootModeMessage message = new SetBootModeMessage(bmImmediate ? MessageConstants.BOOT_MODE_IMMEDIATE : MessageConstants.BOOT_MODE_PUSH_BTN);
            return SendRequest(message) && (setBootModeCode_ != ResponseCode.ERROR);
        }

        internal bool SetAlignmentStickMode(bool enable)
        {
            return SendRequest(new SetAlignmentStickModeMessage(enable)) && (setASModeCode_ == ResponseCode.OK);
        }

        internal bool SetApipaMode(bool enable)
        {
            return SendRequest(new SetApipaModeMessage(enable)) && (setApipaModeCode_ == ResponseCode.OK);
        }

        internal bool SetDhcpMonitorMode(bool enable)
        {
            return SendRequest(new SetDhcpMonitorMessage(enable)) && (setDhcpMonCode_ == ResponseCode.OK);
        }

        internal bool SetRadioMode(bool enable)
        {
            return SendRequest(new SetRadioModeMessage(enable)) && (setRadioCode_ == ResponseCode.OK);
        }

        /// <summary>
        /// Returns the device's own code, or HOST_TIMEOUT when no reply arrived.
        /// </summary>
        internal Constants.ResponseCode SetSleepMode(bool enable)
        {
            return SendRequest(new SetSleepModeMessage(enable)) ? setSleepCode_ : ResponseCode.HOST_TIMEOUT;
        }

        internal bool SetWidespinMode(bool enable)
        {
            return SendRequest(new SetWidespinModeMessage(enable)) && (setWidespinCode_ == ResponseCode.OK);
        }

        internal bool SetKeyboardLock(bool locked)
        {
            return SendRequest(new SetKeyboardModeMessage(locked)) && (setKeyboardLockCode_ == ResponseCode.OK);
        }

        internal ResponseCode SetHandedness(byte handedness)
        {
            return SendRequest(new SetHandednessMessage(handedness)) ? setHandednessResult_ : ResponseCode.HOST_TIMEOUT;
        }

        internal bool SetWifiChannel(byte channel)
        {
            return SendRequest(new SetWifiChannelMessage(channel)) && (setWifiCode_ == ResponseCode.OK);
        }

        /// <summary>
        /// NO_CHANGE counts as success as well as OK. The time zone is marked as not being a
        /// Windows time-zone string.
        /// </summary>
        internal bool SetDeviceLocale(string countryCode, string timeZone)
        {
            var message = new SetDeviceLocaleMessage();
            message.SetIsWindowsTZString(false);
            message.SetCountryCode(countryCode);
            message.SetTimeZone(timeZone);
            return SendRequest(message) && (setDeviceLocaleCode_ == ResponseCode.OK || setDeviceLocaleCode_ == ResponseCode.NO_CHANGE);
        }

        /// <summary>
        /// Interface 1 with the disable flag off and no SSID or key. The two Bluetooth methods
        /// below build the same fields but use interface 3.
        /// </summary>
        internal ResponseCode EnableWifi()
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(1);
            req.SetDisableInterface(false);
            req.SetSSID("");
            req.SetPsk("");
            req.SetRemoveNetwork(false);
            return SetCommunicationConfig(req);
        }

        internal ResponseCode DisableWifi()
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(1);
            req.SetDisableInterface(true);
            req.SetSSID("");
            req.SetPsk("");
            req.SetRemoveNetwork(false);
            return SetCommunicationConfig(req);
        }

        internal ResponseCode EnableBluetooth()
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(3);
            req.SetDisableInterface(false);
            req.SetSSID("");
            req.SetPsk("");
            req.SetRemoveNetwork(false);
            return SetCommunicationConfig(req);
        }

        internal ResponseCode DisableBluetooth()
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(3);
            req.SetDisableInterface(true);
            req.SetSSID("");
            req.SetPsk("");
            req.SetRemoveNetwork(false);
            return SetCommunicationConfig(req);
        }

        /// <summary>
        /// Makes two encrypted requests: the first removes any stored entry for ssid, the second
        /// adds it back with psk. The first result is ignored, so only the add decides the return
        /// value. The same request object is refilled for the second send.
        /// </summary>
        internal ResponseCode SetWifi(string ssid, string psk)
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(1);
            req.SetDisableInterface(false);
            req.SetSSID(ssid);
            req.SetPsk("");
            req.SetRemoveNetwork(true);
            SetCommunicationConfig(req);

            req.SetInterface(1);
            req.SetDisableInterface(false);
            req.SetSSID(ssid);
            req.SetPsk(psk);
            req.SetRemoveNetwork(false);
            return SetCommunicationConfig(req);
        }

        internal ResponseCode ForgetWifi(string ssid)
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(1);
            req.SetDisableInterface(false);
            req.SetSSID(ssid);
            req.SetPsk("");
            req.SetRemoveNetwork(true);
            return SetCommunicationConfig(req);
        }

        internal ResponseCode ResetWifi()
        {
            SetCommunicationConfigMessage req = new SetCommunicationConfigMessage();
            req.SetInterface(1);
            req.SetDisableInterface(false);
            req.SetSSID("*");
            req.SetPsk("");
            req.SetRemoveNetwork(true);
            return SetCommunicationConfig(req);
        }

        /// <summary>
        /// Sends the request in encrypted form. Its body (everything after the header) is encrypted
        /// with the device key and wrapped in a new message. That message's type carries the
        /// Encrypted bit and its size is the ciphertext length.
        /// </summary>
        private ResponseCode SetCommunicationConfig(SetCommunicationConfigMessage req)
        {
            byte[] hostKey = diffieHellman.GetPublicKeyBytes();
            byte[] deviceKey = ExchangePublicKeys(hostKey);

            // A null device key means the key exchange got no reply, so nothing is sent.
            if (deviceKey == null)
            {
                return ResponseCode.HOST_TIMEOUT;
            }
            // Reset before sending so that the wait loop below can tell when a reply has set it.
            setCommConfigCode_ = ResponseCode.HOST_TIMEOUT;
            byte[] msg = req.Data();
            int msg_len = msg.Length - Message.HeaderSize;
            byte[] plaintext = new byte[msg_len];
            Buffer.BlockCopy(msg, Message.HeaderSize, plaintext, 0, msg_len);
            byte[] encr_data = diffieHellman.EncryptGCQ(deviceKey, plaintext);
            Message data = new Message();
            data.Initialize((ushort)(req.Type() | Message.Encrypted), (uint)encr_data.Length);

            Buffer.BlockCopy(encr_data, 0, data.Data(), Message.HeaderSize, encr_data.Length);

            SendRequest(data);
            // Pauses the ping loop for up to 30 s. The config reply does not cancel this timer, so
            // pings resume after 30 s or at the next request.
            LongCmdTimeout(30);

            // Waits up to 600 × 50 ms = 30 s more for the reply. If the reply came during
            // SendRequest's own wait, the code is already set and the loop does not run.
            for (int t = 0; (setCommConfigCode_ == ResponseCode.HOST_TIMEOUT) && (t < 600); t++)
            {
                Thread.Sleep(50);
            }

            return setCommConfigCode_;
        }

        /// <summary>
        /// Returns the device's result, or MODE_FAILED widened to uint when there was no reply.
        /// </summary>
        public uint SetPuttingMode(bool isPuttingEnabled)
        {
            SetPuttingModeMessage message = new SetPuttingModeMessage();
            message.IsPuttingEnabled = isPuttingEnabled;
            return SendRequest(message) ? setPuttingModeResult_ : MessageConstants.MODE_FAILED;
        }

        public bool SetTrackMode(TrackingMode mode)
        {
            // Cleared so that a missing reply returns false.
            setTrackModeSuccess_ = false;

            SetTrackModeMessage message = new SetTrackModeMessage();
            message.TrackingMode = mode;
            return SendRequest(message) && setTrackModeSuccess_;
        }

        public TrackingStatus GetTrackMode()
        {
            GetTrackModeMessage message = new GetTrackModeMessage();
            SendRequest(message);
            return trackingStatus_;
        }

        /// <summary>
        /// The log arrives through OnLogFile. The ping loop pauses for up to timeout_sec, or until
        /// a log reply cancels the timer.
        /// </summary>
        public void GetLogFile(byte file_to_get, int timeout_sec = 20)
        {
            SendRequest(new GetLogFileMessage(file_to_get));
            LongCmdTimeout(timeout_sec);
        }

        public LogMode GetLogMode()
        {
            SendRequest(new GetLogModeMessage());
            return logMode_;
        }

        public bool SetLogMode(LogMode mode)
        {
            return SendRequest(new SetLogModeMessage(mode));
        }

        public ErrorCodesData GetErrorCodes()
        {
            errorCodes_.IsValid = false;
            SendRequest(new GetErrorCodesMessage());
            return errorCodes_;
        }

        public byte GetClubMode()
        {
            if (SendRequest(new GetClubModeMessage()))
            {
                return Convert.ToByte(clubModeEnabled_);
            }

            return MessageConstants.MODE_FAILED;
        }

        public void StopTracker()
        {
            SendRequest(new StopTrackerMessage());
        }

        public void StartTracker()
        {
            SendRequest(new StartTrackerMessage());
        }

        /// <summary>
        /// The image is delivered through OnPictureData, whose handler cancels the pause early.
        /// </summary>
        public void GetPicture(CameraID camId, int timeout_sec = 10)
        {
            SendRequest(new GetPictureMessage(camId));
            LongCmdTimeout(timeout_sec);
        }

        /// <summary>
        /// Returns true whether or not the device answered; the same holds for the other
        /// TakePicture overloads.
        /// </summary>
        public bool TakePicture(TakePictureParametersHawk takePicParams)
        {
            SendRequest(new TakePictureMessage(takePicParams));
            return true;
        }

        public bool TakePicture(TakePictureParameters takePicParams)
        {
            SendRequest(new TakePictureMessage(takePicParams));
            return true;
        }

        public bool TakePicture(string json)
        {
            SendRequest(new TakePictureMessage(json));
            return true;
        }

        public AccelerometerData GetAccelerometer(bool useOffset)
        {
            // Same invalid-then-replace pattern as GetOpenConnections: only a reply swaps in a new
            // object.
            accelerometer_.IsDataValid = false;
            GetAccelerometerMessage message = new GetAccelerometerMessage();
            message.UseOffset = useOffset;
            SendRequest(message);
            return accelerometer_;
        }

        public int GetTemperature()
        {
            // Reset to INVALID_TEMP so that a missing reply returns it.
            temperature_ = MessageConstants.INVALID_TEMP;
            SendRequest(new GetTemperatureMessage());
            return temperature_;
        }

        public Dictionary<string, string> GetWifiInfo()
        {
            // A new empty dictionary is made on every call. Process fills it from the reply's
            // JSON, so a missing reply returns an empty dictionary.
            wifiInfo_ = new Dictionary<string, string>();
            GetCommunicationConfigMessage message = new GetCommunicationConfigMessage();
            message.SetInterface(1); // wifi
            SendRequest(message);
            return wifiInfo_;
        }

        public LedCalData GetLedCalData()
        {
            if (SendRequest(new GetLedCalDataMessage()))
            {
                return ledCalData_;
            }
            return new LedCalData();
        }

        public ResponseCode PingDsp(byte destination)
        {
            // Stays ERROR both when no reply comes and when the reply reports failure.
            dspResponse_ = ResponseCode.ERROR;
            SendRequest(new PingDspMessage(destination));
            return dspResponse_;
        }

        public DeviceDocketData GetDocketInfo()
        {
            docketInfo_ = new DeviceDocketData();
            SendRequest(new GetDocketInfoMessage());
            return docketInfo_;
        }

        /// <summary>
        /// Transport hook, which does nothing in the base. It is used both for awaited requests and
        /// for fire-and-forget sends such as pings, the docket and ping replies.
        /// </summary>
        internal virtual void Send(Message m) { }

        /// <summary>
        /// Sends one message and blocks the calling thread until Process marks a reply, the device
        /// reports the type unsupported, an unknown message arrives, or about 5 s pass. Returns
        /// whether a reply completed the request; the reply data itself is read from fields.
        /// </summary>
        private bool SendRequest(Message msg)
        {
            Logger.Debug("DEVICE: Request from User: " + msg.GetMessageTypeString());

            msg.ValidateCompatibility(Info);

            // Only one request may wait at a time. A second caller gets false, and nothing is
            // sent.
            if (requestCompleted_ == false)
            {
                Logger.Debug("DEVICE: Request already in progress");
                return false;
            }

            Thread.Sleep(50);
            requestCompleted_ = false;
            commandSupported_ = true;

            // Ends any long-command pause and restarts pinging before sending.
            CancelLongCmd();
            Send(msg);

            // Polls every 50 ms, up to 100 times. For example, a not-supported reply arriving
            // after 120 ms is noticed on the third tick; the loop ends and the call returns false.
            for (int t = 0; !requestCompleted_
                && commandSupported_
                && t < RequestAttempts_; t++)
            {
                Thread.Sleep(50);

                if (unsupportedMsgId_ == msg.Type())
                {
                    commandSupported_ = false;
                    unsupportedMsgId_ = (ushort)MessageType.INVALID_MSG_ID;
                }
            }

            // requestCompleted_ is set back to true in every case so the next request may proceed.
            // A late reply for this request still reaches Process and updates its field.
            bool commandSuccess = requestCompleted_;
            requestCompleted_ = true;
            return commandSuccess;
        }

        private void StartPingLoop()
        {
            Logger.Debug("DEVICE: Starting Device ping loop");
            // Clearing the flag first lets a loop thread that is still running simply carry on.
            processingLongCmd_ = false;
            if (!pingThreadExists_)
            {
                // The thread claims pingThreadExists_ itself under pingLock_. If two calls race
                // here, the second thread sees the flag and returns at once.
                pinger_ = new System.Threading.Thread(PingLoop);
                pinger_.Start();
            }
        }

        private Task LongCmdTimeout(int timeout_sec)
        {
            // Pinging stops while the device is busy with the long command.
            StopPingLoop();

            // A new source is made for each long command; CancelLongCmd or CloseProtocol cancels
            // it, which ends the delay and skips the restart below.
            longCmdCancel_ = new CancellationTokenSource();
            // StartNew with an async lambda returns an outer task that completes when the lambda
            // reaches its first await, not when the delay ends.
            longCmdTask_ = Task.Factory.StartNew(async () =>
            {
                try
                {
                    await Task.Delay(timeout_sec * 1000, longCmdCancel_.Token);
                    // Reached only when the full timeout passes without a cancel.
                    StartPingLoop();
                }
                catch (TaskCanceledException)
                {
                }
            });
            return longCmdTask_;
        }

        /// <summary>
        /// Only raises the flag: the loop exits at its next check, up to one 100 ms tick later, and
        /// this call does not wait for it.
        /// </summary>
        private void StopPingLoop()
        {
            Logger.Debug("DEVICE: Stopping Device ping loop");
            processingLongCmd_ = true;
        }

        private void PingLoop()
        {
            // The flag check and claim happen together under the lock, so at most one loop runs
            // even if several threads were started.
            lock (pingLock_)
            {
                if (pingThreadExists_)
                    return;

                pingThreadExists_ = true;
            }
            // Starts false so that the loop measures silence from its own start.
            isLive_ = false;
            int numPingErrors = 0;
            int numMillisecsUntilPing = pingMillisecs_;
            int numMillisecsUntilConnectError = pingFailureTimeMillisecs_;
            // Makes the unresponsive log line and CloseProtocol happen once per outage; it is
            // reset whenever the link is seen connected.
            bool hasDecideToReconnect = true;

            while (!closing_ && !processingLongCmd_)
            {
                try
                {
                    if (IsConnected())
                    {
                        // The loop ticks every RequestAttempts_ milliseconds (100) while
                        // connected; the state is checked again after waking.
                        Thread.Sleep(RequestAttempts_);

                        if (closing_ || processingLongCmd_ || !IsConnected())
                            continue;

                        hasDecideToReconnect = true;

                        if (isLive_)
                        {
                            // Any message since the last tick resets both countdowns.
                            numPingErrors = 0;
                            numMillisecsUntilPing = pingMillisecs_;
                            numMillisecsUntilConnectError = pingFailureTimeMillisecs_;
                            isLive_ = false;
                        }
                        else
                        {
                            // With no traffic, a ping goes out after 120 ticks (12 s) and the ping
                            // countdown restarts. A reply sets isLive_ and resets everything;
                            // without one, a second ping goes at 24 s and CloseProtocol runs at 35
                            // s.
                            numMillisecsUntilPing -= RequestAttempts_;
                            numMillisecsUntilConnectError -= RequestAttempts_;
                            if (numMillisecsUntilConnectError <= 0)
                            {
                                // Raises OnDisconnect. Whether the link then reads as down depends
                                // on IsConnected in the concrete device.
                                CloseProtocol();
                            }
                            else if (numMillisecsUntilPing <= 0)
                            {
                                numMillisecsUntilPing = pingMillisecs_;
                                // Sent without waiting; any incoming message counts as a sign of
                                // life through isLive_.
                                Send(new PingMessage());
                            }
                        }
                    }
                    else
                    {
                        if (hasDecideToReconnect)
                        {
                            // Cleared so the next passes through this branch only retry, without
                            // closing again.
                            hasDecideToReconnect = false;
                            Logger.LogAndPrintLine("DEVICE: Device unresponsive, attempting to reconnect: " + Serial + " - " + ConnectionType.ToString());
                            CloseProtocol();
                        }

                        // After 30 failed attempts the loop ends, and pinging stops until
                        // StartPingLoop is called again.
                        if (numPingErrors >= 30)
                        {
                            Logger.LogAndPrintLine("DEVICE: Device failed to reconnect: " + Serial + " - " + ConnectionType.ToString());
                            break;
                        }
                        else if (!closing_ && Refresh() && Connect())
                        {
                            // Success resets the counters as for a fresh connection; Connect's own
                            // StartPingLoop finds this thread already running.
                            numPingErrors = 0;
                            numMillisecsUntilPing = pingMillisecs_;
                            numMillisecsUntilConnectError = pingFailureTimeMillisecs_;
                            isLive_ = false;
                            Logger.LogAndPrintLine("DEVICE: Device reconnected: " + Serial + " - " + ConnectionType.ToString());
                            continue;
                        }
                        // Attempts in this branch follow one another without a sleep, so Refresh
                        // and Connect set their pace.
                        numPingErrors++;
                    }
                }
                catch (Exception)
                {
                    // Exceptions from the transport or from handlers are dropped, and the loop
                    // goes on.
                    continue;
                }
            }

            // Cleared on exit so that StartPingLoop can start a new thread.
            pingThreadExists_ = false;
            Logger.Debug("DEVICE: Ping Loop Stopped");
            return;
        }

        /// <summary>
        /// Runs on a background thread so the caller does not block. The reply is not waited for;
        /// it lands in hitZone_ through Process. If not connected, it connects just to send the
        /// request and then disconnects. Any exception is dropped.
        /// </summary>
        internal void PopulateHitZoneFromDevice()
        {
            var hitZoneThread = new Thread(() =>
            {
                try
                {
                    if (IsConnected())
                    {
                        Send(new GetHitZoneMessage());
                    }
                    else if (Connect())
                    {
                        Send(new GetHitZoneMessage());
                        Disconnect();
                    }
                }
                catch
                {
                }
            });
            hitZoneThread.Start();
        }

        /// <summary>
        /// Base teardown: clearing connected_ lets the next Connect rerun its setup. Canceling the
        /// timer keeps a pending long-command timeout from restarting pings, and then OnDisconnect
        /// is raised.
        /// </summary>
        internal virtual void CloseProtocol()
        {
            connected_ = false;
            longCmdCancel_.Cancel();
            DisconnectReceived(new EventArgs());
        }

        /// <summary>
        /// Returns a new array and leaves both inputs unchanged; a null input throws.
        /// </summary>
        internal protected byte[] concat(byte[] arr1, byte[] arr2)
        {
            byte[] temp = new byte[arr1.Length + arr2.Length];
            Buffer.BlockCopy(arr1, 0, temp, 0, arr1.Length);
            Buffer.BlockCopy(arr2, 0, temp, arr1.Length, arr2.Length);
            return temp;
        }

        /// <summary>
        /// Copies length bytes from startIdx into a new array. A length of 0 gives an empty array,
        /// and a range past the end makes Buffer.BlockCopy throw ArgumentException.
        /// </summary>
        internal protected byte[] substr(byte[] str, int startIdx, int length)
        {
            byte[] temp = new byte[length];
            Buffer.BlockCopy(str, startIdx, temp, 0, length);
            return temp;
        }

        /// <summary>
        /// Turns a byte stream into whole messages. Each chunk is added to dataBuild_, every
        /// complete message at the front is cut out, decrypted if flagged and passed to Process,
        /// and any partial tail stays for the next call.
        /// </summary>
        internal void DataReceivedHandler(object sender, DataReceivedArgs args)
        {
            var message = args.Message;
            var data = message.Data();
            // A chunk may hold part of a message or several messages.
            dataBuild_ = concat(dataBuild_, data);
            UInt32 bytesReceived = (UInt32)(dataBuild_.Length);
            UInt32 minMsgSize = Message.HeaderSize;

            while (dataBuild_.Length > 0)
            {
                // Not even a full header has arrived yet, so wait for more bytes.
                if (bytesReceived < minMsgSize)
                {
                    break;
                }
                var headerMsg = new Message(dataBuild_);
                UInt32 msgDataSize = headerMsg.SizeFromHeader();

                // The header has been read but its body is incomplete.
                if (bytesReceived < (msgDataSize + minMsgSize))
                {
                    break;
                }

                // For example, a buffer holding one full message plus the first few bytes of the
                // next cuts out the first here and keeps the rest. The next pass then stops at one
                // of the checks above until more data comes.
                var msg = new Message(substr(dataBuild_, 0, (int)(msgDataSize + minMsgSize)));
                var size = (Int64)dataBuild_.Length - msgDataSize - minMsgSize;

                dataBuild_ = substr(dataBuild_, (int)(msgDataSize + minMsgSize), (int)size);
                bytesReceived = (UInt32)(dataBuild_.Length);

                if ((msg.Type() & Message.Encrypted) != 0)
                {
                    // decrypt
                    try
                    {
                        byte[] encrypted = new byte[(int)msg.SizeFromHeader()];
                        Buffer.BlockCopy(msg.Data(), Message.HeaderSize, encrypted, 0, (int)msg.SizeFromHeader());

                        // The type without the Encrypted bit, so the rebuilt message is dispatched
                        // like a plain one.
                        UInt16 msgId = (UInt16)(msg.Type() & Message.EncryptedMask);

                        byte[] decryptedData = diffieHellman.DecryptGCQ(devicePublicKey_, encrypted);
                        int decryptedLen = decryptedData.Length;
                        byte[] decryptedMessage = new byte[Message.HeaderSize + decryptedLen];
                        // The header is rebuilt with BitConverter, that is, in the host's byte
                        // order, and its size field holds the plaintext length.
                        Buffer.BlockCopy(BitConverter.GetBytes(msgId), 0, decryptedMessage, Message.HeaderTypeOffset, Message.HeaderTypeSize);
                        Buffer.BlockCopy(BitConverter.GetBytes(decryptedLen), 0, decryptedMessage, Message.HeaderSizeOffset, Message.HeaderSizeSize);
                        Buffer.BlockCopy(decryptedData, 0, decryptedMessage, Message.HeaderSize, decryptedLen);
                        msg = new Message(decryptedMessage);
                    }
                    catch (Exception e)
                    {
                        // On failure the message goes to Process still in encrypted form.
                        Logger.Debug(String.Format("DataReceivedHandler Decryption Error: {0}", e));
                    }
                }

                Process(msg);
            }
            return;
        }

        /// <summary>
        /// Dispatches on message type. Replies store their data in the field the waiting method
        /// returns and set requestCompleted_; unsolicited messages raise events or are only logged.
        /// </summary>
        internal void Process(Message msg)
        {
            // Any message counts as a sign of life for the ping loop, even one that SendMessage
            // captures.
            isLive_ = true;
            if (sendingRawMessage_)
            {
                rawResponse_ = msg;
                requestCompleted_ = true;
                return;
            }

            // These stream types are matched so they do not reach the unknown branch; nothing else
            // is done with them here.
            if (msg.Type() == new BallLaunchedMessage().Type()
                || msg.Type() == new SpinDataMessage().Type()
                || msg.Type() == new ClubDataMessage().Type()
                || msg.Type() == new PuttBallLaunchMessage().Type()
                || msg.Type() == new PuttBallDataMessage().Type()
                || msg.Type() == new PuttDownSwingDataMessage().Type())
            {
            }
            else if (msg.Type() == new DeviceAssertedMessage().Type())
            {
                DeviceAssertedMessage dam = new DeviceAssertedMessage(msg.Data());
                DeviceAssertion assertion = dam.GetDeviceAssertion();

                GotDeviceAssertion(new DeviceAssertedArgs(assertion));
            }
            else if (msg.Type() == new NotSupportedMessage().Type())
            {
                NotSupportedMessage nsm = new NotSupportedMessage(msg.Data());
                Logger.LogLine(String.Format("Got unsupported msg from device: 0x{0:X}", nsm.UnsupportedMessageID));
                // SendRequest's polling picks this up and ends its wait if the ID matches the
                // request it sent.
                unsupportedMsgId_ = nsm.UnsupportedMessageID;
            }
            else if (msg.Type() == new GetAltimeterResponse().Type())
            {
                GetAltimeterResponse response = new GetAltimeterResponse(msg.Data());
                altimeter_ = response.GetAltimeterData();
                Logger.Debug("DEVICE: Altimeter Sent: " + altimeter_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetTemperatureResponse().Type())
            {
                GetTemperatureResponse response = new GetTemperatureResponse(msg.Data());
                temperature_ = response.GetTemperatureC();
                Logger.Debug("DEVICE: Temperature Sent: " + (temperature_ == MessageConstants.INVALID_TEMP ? "FAIL" : temperature_.ToString()));
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetAccelerometerResponse().Type())
            {
                GetAccelerometerResponse response = new GetAccelerometerResponse(msg.Data());
                accelerometer_ = response.GetAccelData();
                Logger.Debug("DEVICE: Accelerometer Sent: " + accelerometer_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetBatteryInfoResponse().Type())
            {
                GetBatteryInfoResponse response = new GetBatteryInfoResponse(msg.Data());
                batteryInfo_ = response.GetBatteryInfo();
                Logger.Debug("DEVICE: Battery Info Request Sent: " + batteryInfo_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new ResetBatteryResponse().Type())
            {
                ResetBatteryResponse response = new ResetBatteryResponse(msg.Data());
                batteryReset_ = response.GetResetInfo();
                Logger.Debug("DEVICE: Battery Reset Request Sent: " + batteryReset_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetHitZoneResponse().Type())
            {
                GetHitZoneResponse response = new GetHitZoneResponse(msg.Data());
                hitZone_ = response.GetZoneData();
                Logger.Debug("DEVICE: Hit Zone Sent: " + hitZone_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetVersionResponse().Type())
            {
                GetVersionResponse response = new GetVersionResponse(msg.Data());

                // The device family decides which layout the version reply is parsed with. The
                // result also updates Info.Firmware, which backs the Firmware property.
                if (Info.IsPlmDevice() || Info.IsFalconDevice() || Info.IsGC3LinkDevice())
                {
                    version_ = response.GetPLMVersionData();
                }
                else
                {
                    version_ = response.GetVersionData();
                }

                Info.Firmware = this.version_;
                Logger.Debug("DEVICE: Firmware Sent: " + Firmware.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetDeviceInfoExResponse().Type())
            {
                GetDeviceInfoExResponse response = new GetDeviceInfoExResponse(msg.Data());
                isDev_ = response.GetIsDev();
                Logger.Debug("DEVICE: Dev Device: " + isDev_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetWifiStatusResponse().Type())
            {
                GetWifiStatusResponse response = new GetWifiStatusResponse(msg.Data());
                // A failed reply neither stores data nor completes the request, so the waiting
                // call runs until it times out.
                if (response.IsSuccess)
                {
                    wifi_ = response.GetData();
                    requestCompleted_ = true;
                }
                Logger.Debug("DEVICE: wifi status Sent: " + wifi_.ToString());
            }
            else if (msg.Type() == new PingMessage().Type())
            {
                // Ping started by the device: it is answered with the bitwise complement of its
                // value, so 0x0000000F becomes 0xFFFFFFF0. No request is completed.
                UInt32 pingData = ~new PingMessage(msg.Data()).GetPingData();
                PingResponse response = new PingResponse();

                response.SetPingData(pingData);
                Send(response);
            }
            else if (msg.Type() == new ResetDeviceResponse().Type())
            {
                var response = new ResetDeviceResponse(msg.Data());
                resetValue_ = response.GetResetResponse();
                Logger.Debug("DEVICE: Reset Sent: " + (resetValue_.Result == 1).ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new PingResponse().Type())
            {
                // Completes the request whether the ping came from Ping() or from the ping loop.
                pingGood_ = new PingResponse(msg.Data()).PingGood();
                requestCompleted_ = true;
            }
            else if (msg.Type() == new VariablePingResponse().Type())
            {
                VariablePingResponse variablePingResponse = new VariablePingResponse(msg.Data());
                // Both the success flag and an exact match with the sent payload are required.
                variablePingGood_ = variablePingResponse.IsSuccess &&
                    variablePingResponse.CompareToSentData(pingSentBytes_);
                Logger.Debug("DEVICE: Got variable ping resp: success=" + variablePingResponse.IsSuccess.ToString()
                    + " variablePingGood_=" + variablePingGood_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetHandednessResponse().Type())
            {
                rightHanded_ = new GetHandednessResponse(msg.Data()).IsRightHanded();
                Logger.Debug("DEVICE: Handedness Sent: " + rightHanded_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new HandednessChangedMessage().Type())
            {
                // An unsolicited change updates rightHanded_ without completing any request.
                rightHanded_ = new HandednessChangedMessage(msg.Data()).GetHandednessIsRight();
                Logger.Debug("DEVICE: Handedness CHANGE Sent: " + rightHanded_.ToString());
            }
            else if (msg.Type() == new GetPuttingModeResponse().Type())
            {
                isPuttingEnabled_ = new GetPuttingModeResponse(msg.Data()).IsPuttingEnabled;
                Logger.Debug("DEVICE: Putting Enabled Sent: " + isPuttingEnabled_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetStatusResponse().Type())
            {
                Logger.Debug("DEVICE: a GetStatusResponse was ignored.");
            }
            else if (msg.Type() == new SetClubModeResponse().Type())
            {
                setClubModeResult_ = new SetClubModeResponse(msg.Data()).Result;
                Logger.Debug("DEVICE: Club Mode Sent: " + setClubModeResult_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetPuttingModeResponse().Type())
            {
                setPuttingModeResult_ = new SetPuttingModeResponse(msg.Data()).Result;
                Logger.Debug("DEVICE: Putting Mode Sent: " + setPuttingModeResult_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new StatusChangedMessage().Type())
            {
                Logger.Debug("DEVICE: a StatusChangedMessage was ignored.");
            }
            else if (msg.Type() == new DHGetDeviceSignatureResponse().Type())
            {
                var dhMsg = new DHGetDeviceSignatureResponse(msg.Data());
                signature_ = dhMsg.GetSignature();
                Logger.Debug("DEVICE: Device Signature Response");
                requestCompleted_ = true;
            }
            else if (msg.Type() == new UnlockDeviceResponse().Type())
            {
                UnlockDeviceResponse response = new UnlockDeviceResponse(msg.Data());
                appKeyStatus_ = response.GetAppKeyStatus();
                localeStatus_ = response.GetLocaleStatus();
                daysLeft_ = response.GetDaysLeft();
                requestCompleted_ = true;
                Logger.Debug("DEVICE: Unlock Device Response");
            }
            else if (msg.Type() == new DHUnlockResponse().Type())
            {
                DHUnlockResponse response = new DHUnlockResponse(msg.Data());
                dhResponse_ = response.GetStatus();
                requestCompleted_ = true;
                Logger.Debug("DEVICE: DH Unlock Device Response");
            }
            else if (msg.Type() == 0x110B)
            {
                Logger.Debug("DEVICE: OLD Unlock Device Response");
            }
            else if (msg.Type() == new GetTrackModeResponse().Type())
            {
                Logger.Debug("DEVICE: Get Track Mode Response");
                GetTrackModeResponse response = new GetTrackModeResponse(msg.Data());
                trackingStatus_ = response.TrackingStatus;
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetTrackModeResponse().Type())
            {
                SetTrackModeResponse response = new SetTrackModeResponse(msg.Data());
                Logger.Debug(String.Format("DEVICE: Set Track Mode Response {0}", response.Success));
                setTrackModeSuccess_ = response.Success;
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetLogModeResponse().Type())
            {
                GetLogModeResponse response = new GetLogModeResponse(msg.Data());
                logMode_ = response.GetMode();
                requestCompleted_ = true;
                Logger.Debug("DEVICE: Get Log Mode Response " + response.GetLogModeString());
            }
            else if (msg.Type() == new SetLogModeResponse().Type())
            {
                SetLogModeResponse response = new SetLogModeResponse(msg.Data());
                requestCompleted_ = true;
                Logger.Debug(String.Format("DEVICE: Set Log Mode Response success={0}", response.IsSuccess()));
            }
            else if (msg.Type() == new SaveLastShotResponse().Type())
            {
                SaveLastShotResponse response = new SaveLastShotResponse(msg.Data());
                requestCompleted_ = true;
                lastShotCode_ = response.Status;
                Logger.Debug(String.Format("DEVICE: Save Last Shot Response: {0}", lastShotCode_));
            }
            else if (msg.Type() == new SaveShotDataMessage(0).Type() ||
                     msg.Type() == new SaveShotDataMessage(1).Type())
            {
                // Raises OnShotData, which also cancels the long-command timer, and completes any
                // pending request. Both type variants are handled alike.
                DeviceInterfaceLib.Structures.SaveShotData data = new SaveShotDataMessage(msg.Data()).GetShot();
                Logger.Debug("DEVICE: Shot Data Response (" + (data != null ? data.status.ToString() : null) + ")");
                SaveShotData(new SavedShotArgs(data));
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetErrorCodesResponse().Type())
            {
                GetErrorCodesResponse response = new GetErrorCodesResponse(msg.Data());
                errorCodes_ = response.GetErrorCodes();
                requestCompleted_ = true;
                Logger.Debug(String.Format("DEVICE: Get Error Codes Response {0}", errorCodes_));
            }
            else if (msg.Type() == new GetClubModeResponse().Type())
            {
                GetClubModeResponse response = new GetClubModeResponse(msg.Data());
                clubModeEnabled_ = response.IsEnabled;
                requestCompleted_ = true;
                Logger.Debug(String.Format("DEVICE: Get Club Mode = {0}", clubModeEnabled_));
            }
            else if (msg.Type() == new GetPictureResponse().Type())
            {
                PictureData data = new GetPictureResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get Pic Response (" + (data != null ? data.status.ToString() : null) + ")");
                GotPicData(new GetPictureArgs(data));
                requestCompleted_ = true;
            }
            else if (msg.Type() == new TakePictureResponse().Type())
            {
                Logger.Error("Got invalid Take Pic Response");
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetLogFileResponse().Type())
            {
                GetLogFileResponse response = new GetLogFileResponse(msg.Data());
                LogFileData data = response.GetLogFile();
                Logger.Debug(String.Format("DEVICE: Get Log File Response received={0}", response.IsLogReceived));
                GotLogFile(new GetLogFileArgs(data));
                // The log event is raised for every reply, but the request only completes once
                // IsLogReceived is true.
                requestCompleted_ = response.IsLogReceived;
            }
            else if (msg.Type() == new GetLedCalDataResponse().Type())
            {
                ledCalData_ = new GetLedCalDataResponse(msg.Data()).GetLedCalData();
                Logger.Debug("DEVICE: Got Led Cal Data:\n" + ledCalData_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetDocketInfoResponse().Type())
            {
                docketInfo_ = new GetDocketInfoResponse(msg.Data()).GetDocketData();
                Logger.Debug("DEVICE: Got docket response");
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetUsageDataResponse().Type())
            {
                usage_ = new GetUsageDataResponse(msg.Data()).GetUsageData();
                Logger.Debug(String.Format("DEVICE: Got usage data {0}", usage_));
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetOpenConnectionsResponse().Type())
            {
                openConns_ = new GetOpenConnectionsResponse(msg.Data()).GetConnsData();
                Logger.Debug(openConns_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetAlignmentStickModeResponse().Type())
            {
                isAlignmentStickEnabled_ = new GetAlignmentStickModeResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get Alignment Stick Mode Response: " + isAlignmentStickEnabled_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetApipaModeResponse().Type())
            {
                isApipaEnabled_ = new GetApipaModeResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get APIPA Mode Response: " + isApipaEnabled_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetBootModeResponse().Type())
            {
                isBootModeImmediate_ = new GetBootModeResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get Boot Mode Response: " + isBootModeImmediate_.ToString() + " (1=immediate,0=button)");
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetDhcpMonitorResponse().Type())
            {
                isDhcpMonEnabled_ = new GetDhcpMonitorResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get DHCP Monitor Mode Response: " + isDhcpMonEnabled_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetRadioModeResponse().Type())
            {
                isRadioEnabled_ = new GetRadioModeResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get Radio Mode Response: " + isRadioEnabled_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetSleepModeResponse().Type())
            {
                isSleepEnabled_ = new GetSleepModeResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get Sleep Mode Response: " + isSleepEnabled_.ToString() + " (off=1, on=2)");
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetWidespinModeResponse().Type())
            {
                isWideSpinEnabled_ = new GetWidespinModeResponse(msg.Data()).GetData();
                Logger.Debug("DEVICE: Get Widespin Mode Response: " + isWideSpinEnabled_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetKeyboardModeResponse().Type())
            {
                GetKeyboardModeResponse response = new GetKeyboardModeResponse(msg.Data());
                keyboardMode_ = response.GetKeyboardData();
                Logger.Debug("DEVICE: Keyboard Mode Response: " + keyboardMode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new GetTrackerStatusResponse().Type())
            {
                GetTrackerStatusResponse response = new GetTrackerStatusResponse(msg.Data());
                trackerData_ = response.Results;
                requestCompleted_ = true;
                Logger.Debug("DEVICE: Got tracker status");
            }
            else if (msg.Type() == 0x0038)
            {
                // Stores the device public key that ExchangePublicKeys returns and that encryption
                // and decryption use.
                HostPublicKeyResponse response = new HostPublicKeyResponse(msg.Data());
                devicePublicKey_ = response.KeyBytes;
                requestCompleted_ = true;
                Logger.Debug("DEVICE: Got public key");
            }
            else if (msg.Type() == 0x1235)
            {
                // ValidateDH reads this to make the LicenseAPI key-exchange call.
                getDeviceKeyExchangeResponse_ = new GetDeviceKeyExchangeResponse(msg.Data());
                requestCompleted_ = true;
                Logger.Debug("DEVICE: Got device cloud exchange");
            }
            else if (msg.Type() == (ushort)MessageType.GET_COMMUNICATION_CONFIG_RSP)
            {
                GetCommunicationConfigResponse response = new GetCommunicationConfigResponse(msg.Data());
                // The JSON is parsed into the dictionary that GetWifiInfo returns.
                wifiInfo_ = LicenseAPI.parseJSON(response.Json);
                requestCompleted_ = true;
                Logger.Debug("DEVICE: Got device communication config");
            }
            else if (msg.Type() == new PingDspResponse().Type())
            {
                PingDspResponse response = new PingDspResponse(msg.Data());
                if (response.IsSuccess)
                {
                    Logger.Debug("DEVICE: Got Dsp Response");
                    dspResponse_ = response.GetDspResponse();
                }
                else
                {
                    Logger.Debug("DEVICE: Got bad Dsp Response");
                    dspResponse_ = ResponseCode.ERROR;
                }
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetHandednessResponse().Type())
            {
                setHandednessResult_ = new SetHandednessResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set Handedness Result = " + setHandednessResult_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetBootModeResponse().Type())
            {
                setBootModeCode_ = new SetBootModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set BootMode Result = " + setBootModeCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetAlignmentStickModeResponse().Type())
            {
                setASModeCode_ = new SetAlignmentStickModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set AlignStick Result = " + setASModeCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetApipaModeResponse().Type())
            {
                setApipaModeCode_ = new SetApipaModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set APIPA Result = " + setApipaModeCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetDhcpMonitorResponse().Type())
            {
                setDhcpMonCode_ = new SetDhcpMonitorResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set DHCP Monitor Result = " + setDhcpMonCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetRadioModeResponse().Type())
            {
                setRadioCode_ = new SetRadioModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set Radio Mode Result = " + setRadioCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetSleepModeResponse().Type())
            {
                setSleepCode_ = new SetSleepModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set Sleep Mode Result = " + setSleepCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetWidespinModeResponse().Type())
            {
                setWidespinCode_ = new SetWidespinModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set widespin Mode Result = " + setWidespinCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetKeyboardModeResponse().Type())
            {
                setKeyboardLockCode_ = new SetKeyboardModeResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set keyboard Mode Result = " + setKeyboardLockCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetWifiChannelResponse().Type())
            {
                setWifiCode_ = new SetWifiChannelResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set Wifi channel Result = " + setWifiCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetDeviceLocaleResponse().Type())
            {
                setDeviceLocaleCode_ = new SetDeviceLocaleResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set locale Result = " + setDeviceLocaleCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new SetCommunicationConfigResponse().Type())
            {
                // SetCommunicationConfig polls this field as well as the request flag.
                setCommConfigCode_ = new SetCommunicationConfigResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: Set communication config Result = " + setCommConfigCode_.ToString());
                requestCompleted_ = true;
            }
            else if (msg.Type() == new NewFwResponse().Type())
            {
                ResponseCode rc = new NewFwResponse(msg.Data()).ResponseCode;
                Logger.Debug("DEVICE: New FW Response = " + rc.ToString());
                // Raises OnFwUpgradeComplete, which ends the upgrade's pause of the ping loop.
                FwUpgradeComplete(new FwUpgradeArgs(rc));
                requestCompleted_ = true;
            }
            else
            {
                // Unknown type: clearing commandSupported_ ends any pending SendRequest wait with
                // false, and the message is handed out through OnUnknownMessageReceived.
                commandSupported_ = false;
                GotUnknownMessage(msg);
            }

            if (!commandSupported_)
                Logger.Debug("DEVICE: \t Unsupported Cmd! 0x" + msg.Type().ToString("X"));
            return;
        }
    }
}

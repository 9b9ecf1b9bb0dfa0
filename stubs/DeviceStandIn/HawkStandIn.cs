// STAND-IN for the GCHawk launch monitor (GCH100), which cannot be had here. It speaks the device's
// TCP protocol on 127.0.0.1 and answers every request from its own state, each answer laid out as
// DeviceInterfaceLib's parser of that response reads it.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Helpers;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Structures;

namespace DeviceStandIn
{
    public class HawkStandIn
    {
        public string Model, Firmware, LogText, Name;
        public string Serial = "H1234567", Date = "01JAN2024", Hardware = "A", IpAddress = "127.0.0.1";
        public bool IsDev, ClubMode, PuttMode, AlignmentStick, Apipa, BootImmediate, DhcpMonitor = true, Radio = true;
        public bool SleepMode, WideSpin, KeyboardLocked, KeyboardLockModeSet, LeftHanded, TrackerStarted = true, AutoShotSave;
        public bool WifiEnabled = true, BluetoothEnabled = true, DocketReceived;
        public byte WifiChannel = 6, TrackMode = (byte)TrackingMode.Golf, LogMode = (byte)DeviceInterfaceLib.Constants.LogMode.LOG_MODE_ERROR_ONLY;
        public uint SupportedTrackModes = 7, EnabledTrackModes = 3, TrialTrackModes = 4;
        public ushort TrialDays = 14, OfflineDays = 30, Temperature = 35;
        public uint FreeFlash = 1_500_000_000, TotalShots = 1234, ShotsThisSession = 12, SessionNumber = 87;
        public float AltitudeFt = 4350f, PressureMbar = 862.5f, AltimeterTempC = 24.5f;
        public byte ChargePercent = 87;
        public bool Charging = true;
        public string Country = "", TimeZone = "", AssertedCode;
        public byte[] Docket;
        public List<(string Code, byte Count)> ErrorCodes = new() { ("E101", 2), ("W203", 1) };
        public Dictionary<string, string> WifiNetworks = new();
        public TakePictureParametersHawk PictureParams;
        public List<(string Name, byte[] Data)> PictureFiles = new()
        {
            ("IMG_0001.RAW", Enumerable.Range(0, 512).Select(i => (byte)i).ToArray()),
            ("IMG_0002.RAW", Enumerable.Range(0, 300).Select(i => (byte)(255 - i)).ToArray()),
        };
        public int FetchIndex, FirmwareUpdates, LastFirmwareLength, Resets;
        public byte LastFirmwareType;
        public int Port { get; private set; }
        public int OpenConnections { get { lock (conns_) return conns_.Count; } }
        public Action<string> Log = _ => { };
        public HashSet<ushort> Unanswered = new();

        class Conn
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public byte[] HostKey;
            public bool Closing, Mute;
        }

        readonly List<Conn> conns_ = new();
        readonly KeyExchangeAndAesWrapper.EcDiffieHellman dh_ = new();
        TcpListener listener_;

        public HawkStandIn(string model = "GCH100", string firmware = "3.0.5.0", string logText = null)
        {
            Model = model;
            Firmware = firmware;
            LogText = logText;
            Name = model switch
            {
                "GCQ100" or "GCQ200" => "GC-Quad",
                "FF100" => "Falcon",
                "GC3100" or "GC3200" => "GC3",
                _ => "GCHawk",
            };
        }

        public int Start(int port = 0)
        {
            listener_ = new TcpListener(IPAddress.Loopback, port);
            listener_.Start();
            Port = ((IPEndPoint)listener_.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return Port;
        }

        public void Stop()
        {
            listener_?.Stop();
            DropConnections();
        }

        public void SendAssertion(string code, string description)
        {
            AssertedCode = code;
            byte[] payload = P(Fix(code, 8), Encoding.UTF8.GetBytes(description ?? ""));
            foreach (Conn c in Snapshot())
                Send(c, (ushort)MessageType.DEVICE_ASSERTED_EVENT, payload);
        }

        public void DropConnections()
        {
            foreach (Conn c in Snapshot())
                c.Client.Close();
        }

        Conn[] Snapshot()
        {
            lock (conns_) return conns_.ToArray();
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var c = new Conn { Client = listener_.AcceptTcpClient() };
                    c.Stream = c.Client.GetStream();
                    lock (conns_) conns_.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }

        void Serve(Conn c)
        {
            var header = new byte[Message.HeaderSize];
            try
            {
                while (!c.Closing)
                {
                    c.Stream.ReadExactly(header);
                    var payload = new byte[BitConverter.ToUInt32(header, Message.HeaderSizeOffset)];
                    c.Stream.ReadExactly(payload);
                    Handle(c, BitConverter.ToUInt16(header, Message.HeaderTypeOffset), payload);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            lock (conns_) conns_.Remove(c);
            c.Client.Close();
        }

        void Handle(Conn c, ushort rawId, byte[] payload)
        {
            bool encrypted = (rawId & Message.Encrypted) != 0;
            ushort id = (ushort)(rawId & Message.EncryptedMask);
            Log($"0x{rawId:X4} {NameOf(id)}{(encrypted ? " (encrypted)" : "")}");
            try
            {
                if (encrypted)
                    payload = dh_.DecryptGCQ(c.HostKey ?? throw new InvalidDataException("no key exchanged"), payload);
                lock (this)
                {
                    c.Mute = Unanswered.Contains(id);
                    Answer(c, id, payload, encrypted);
                    c.Mute = false;
                }
            }
            catch (Exception e) when (e is not IOException && e is not ObjectDisposedException)
            {
                Log($"  cannot handle 0x{rawId:X4}: {e.Message}");
                Send(c, (ushort)MessageType.NOT_SUPPORTED_EVENT, P(rawId));
            }
        }

        static string NameOf(ushort id) =>
            Enum.IsDefined(typeof(MessageType), id) ? ((MessageType)id).ToString() : id == 0x0240 ? "GET_DEVICE_INFO_EX_REQ" : "unknown";

        void Answer(Conn c, ushort id, byte[] p, bool encrypted)
        {
            ushort rsp = (ushort)(id | 0x1000);
            switch (id)
            {
                case 0x0202: Send(c, rsp, P(Fix(Name, 20), Fix(Serial, 8), Fix(Model, 8), Fix(Date, 9), Fix(Hardware, 4))); break;
                case 0x0203: Send(c, rsp, VersionPayload()); break;
                case 0x0240: var ex = new byte[63]; ex[40] = (byte)(IsDev ? 1 : 0); Send(c, rsp, ex); break;
                case 0x011E:
                    Send(c, rsp, P((byte)(TrackerStarted ? TrackerStateType.TRACKER_STATUS_STARTED : TrackerStateType.TRACKER_STATUS_STOPPED),
                        (byte)ResponseCode.OK, (int)(TrackerStarted ? eTrackSTATE.TS_LOOK_FOR_BALL : eTrackSTATE.TS_DISABLED), 0, true, TrackerStarted));
                    break;
                case 0x0232: Send(c, rsp, P((ushort)Port, (byte)Math.Max(0, 4 - OpenConnections), (byte)4, (ushort)(Port + 1), (byte)2, (byte)2)); break;
                case 0x022A: Send(c, rsp, P(FreeFlash, TotalShots, ShotsThisSession, SessionNumber)); break;
                case 0x0105: Send(c, rsp, P(LeftHanded)); break;
                case 0x021F: Send(c, rsp, P(WifiChannel, Fix(IpAddress, 16))); break;
                case 0x0210: Send(c, rsp, P(AltitudeFt, PressureMbar, AltimeterTempC)); break;
                case 0x0239: Send(c, rsp, BatteryPayload()); break;
                case 0x0238: Send(c, rsp, P(1u)); break;
                case 0x0229: Send(c, rsp, P((byte)1, 1.5f, -0.8f, 0.026f, -0.014f, 0.999f)); break;
                case 0x022B: Send(c, rsp, P((byte)1, Temperature)); break;
                case 0x0118: Send(c, rsp, LedCalPayload()); break;
                case 0x0233: Send(c, rsp, P(!DocketReceived, true, true, false, false, true, false, false, false, OfflineDays)); break;
                case 0x0225: Send(c, rsp, ErrorCodesPayload()); break;
                case 0x011B: Send(c, rsp, P(p[0], (byte)ResponseCode.OK)); break;

                case 0x0110: Send(c, rsp, P(ClubMode)); break;
                case 0x0112: Send(c, rsp, P(PuttMode)); break;
                case 0x0117: Send(c, rsp, P(AlignmentStick)); break;
                case 0x0219: Send(c, rsp, P(Apipa)); break;
                case 0x010F: Send(c, rsp, P(BootImmediate)); break;
                case 0x021B: Send(c, rsp, P(DhcpMonitor)); break;
                case 0x0217: Send(c, rsp, P(Radio)); break;
                case 0x011A: Send(c, rsp, P((byte)(SleepMode ? MessageConstants.SLEEP_MODE_ON : MessageConstants.SLEEP_MODE_OFF))); break;
                case 0x0115: Send(c, rsp, P(WideSpin)); break;
                case 0x021D: Send(c, rsp, P(KeyboardLocked, KeyboardLockModeSet)); break;
                case 0x0224: Send(c, rsp, P(LogMode)); break;
                case 0x011D: Send(c, rsp, P(TrackMode, SupportedTrackModes, EnabledTrackModes, TrialTrackModes, TrialDays)); break;

                case 0x010A: ClubMode = p[0] == 1; Send(c, rsp, P(1u)); break;
                case 0x0111: Send(c, rsp, P((uint)Set(ref PuttMode, p[0] == 1))); break;
                case 0x0116: Send(c, rsp, P(Set(ref AlignmentStick, p[0] == 1))); break;
                case 0x0218: Send(c, rsp, P(Set(ref Apipa, p[0] == 1))); break;
                case 0x010E: Send(c, rsp, P(Set(ref BootImmediate, p[0] == 1))); break;
                case 0x021A: Send(c, rsp, P(Set(ref DhcpMonitor, p[0] == 1))); break;
                case 0x0216: Send(c, rsp, P(Set(ref Radio, p[0] == 1))); break;
                case 0x0119: Send(c, rsp, P(Set(ref SleepMode, p[0] == MessageConstants.SLEEP_MODE_ON))); break;
                case 0x0114: Send(c, rsp, P(Set(ref WideSpin, p[0] == 1))); break;
                case 0x021C: KeyboardLockModeSet = true; Send(c, rsp, P(Set(ref KeyboardLocked, p[0] == 1))); break;
                case 0x0104: Send(c, rsp, P(Set(ref LeftHanded, p[0] == MessageConstants.HAND_LEFT))); break;
                case 0x021E: Send(c, rsp, P(Set(ref WifiChannel, p[0]))); break;
                case 0x024D:
                    byte code = Set(ref Country, Str(p, 1, 8));
                    Send(c, rsp, P(Math.Min(code, Set(ref TimeZone, Str(p, 9, 128)))));
                    break;
                case 0x011C:
                    Send(c, rsp, P(((SupportedTrackModes >> p[0]) & 1) == 0 ? (byte)ResponseCode.INVALID_PARAM : Set(ref TrackMode, p[0])));
                    break;
                case 0x0223:
                    Send(c, rsp, P(p[0] is >= 1 and <= 3 ? Set(ref LogMode, p[0]) : (byte)ResponseCode.INVALID_PARAM));
                    break;
                case 0x0032: AutoShotSave = p[0] == 1; break;

                case 0x0201: Send(c, rsp, P(1u, ~BitConverter.ToUInt32(p, 4))); break;
                case 0x0228: Send(c, rsp, P((byte)ResponseCode.OK, BitConverter.ToUInt32(p, 0), p[4..])); break;
                case 0x010D:
                    Send(c, rsp, P(1u));
                    byte[] shot = Encoding.UTF8.GetBytes($"{Name} {Serial} shot {TotalShots} {(p[0] == 1 ? "club" : "ball")} saved {DateTime.UtcNow:o}\n");
                    Later(200, () => Send(c, (ushort)(p[0] == 1 ? MessageType.CLUB_SHOT_EVENT_MSG : MessageType.BALL_SHOT_EVENT_MSG), shot));
                    break;
                case 0x0100:
                case 0x0101: TrackerStarted = id == 0x0100; Send(c, rsp, Array.Empty<byte>()); break;
                case 0x022D:
                    PictureParams = Model != "FF100" ? JsonSerializer.Deserialize<TakePictureParametersHawk>(p) : new TakePictureParametersHawk
                    {
                        CamParams = JsonSerializer.Deserialize<TakePictureParameters>(p).CamParams
                            .Select(x => new CameraParametersHawk { CameraID = x.CameraID, FullFrame = x.FullFrame, Window = x.Window }).ToList()
                    };
                    FetchIndex = 0;
                    Send(c, (ushort)MessageType.PICTURE_READY_EVENT_MSG, Array.Empty<byte>());
                    break;
                case 0x022E: Send(c, rsp, PicturePayload(BitConverter.ToUInt32(p, 0))); break;
                case 0x022C: Send(c, rsp, LogFilePayload(p[0])); break;
                case 0x0214:
                    LastFirmwareType = p[0];
                    LastFirmwareLength = p.Length - 5;
                    FirmwareUpdates++;
                    byte fwCode = (byte)(BitConverter.ToUInt32(p, 1) == LastFirmwareLength ? ResponseCode.OK : ResponseCode.INVALID_PARAM);
                    Later(500, () => Send(c, rsp, P(fwCode)));
                    break;
                case 0x0204:
                    Resets++;
                    Send(c, rsp, P(1u));
                    c.Closing = true;
                    c.Client.Client.Shutdown(SocketShutdown.Send);
                    break;

                case 0x0037: c.HostKey = p[..64]; Send(c, (ushort)MessageType.DEVICE_PUBLIC_KEY_EVENT, dh_.GetPublicKeyBytes()); break;
                case 0x0215: Send(c, rsp, SHA256.HashData(Decrypt(c, p[..16]))); break;
                case 0x0027: Docket = p; DocketReceived = true; break;
                case 0x0213: Send(c, rsp, P(DocketReceived, DocketReceived, DocketReceived ? 365f : 0f)); break;
                case 0x0234: Send(c, rsp, P(SetCommunicationConfig(p)), encrypted); break;
                case 0x024E:
                    byte[] json = Encoding.UTF8.GetBytes(CommunicationConfigJson(p[0]));
                    Send(c, rsp, P((ushort)json.Length, json), c.HostKey != null);
                    break;
                default: Send(c, (ushort)MessageType.NOT_SUPPORTED_EVENT, P(id)); break;
            }
        }

        static byte Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return (byte)ResponseCode.NO_CHANGE;
            field = value;
            return (byte)ResponseCode.OK;
        }

        byte[] VersionPayload()
        {
            uint[] v = (Firmware + ".0.0.0").Split('.').Take(4).Select(uint.Parse).ToArray();
            uint tiva = v[0] << 24 | v[1] << 16 | v[2];
            uint four = v[0] << 24 | v[1] << 16 | v[2] << 8 | v[3];
            if (Model is "GC3100" or "GC3200" or "FF100")
                return P(tiva, v[3], 0u, 0x01020304u, four);
            return P(tiva, v[3], four, 0x01020003u, 0x02000011u);
        }

        byte[] BatteryPayload()
        {
            var regs = Enumerable.Range(0, 60).Select(i => (ushort)(3000 - 10 * i))
                .Concat(new ushort[] { 0x0040, 0x0001 })
                .Concat(Enumerable.Range(0, 15).Select(i => (ushort)(0x100 + i)));
            return P(12.1f, 8.2f, 8.0f, 38.5f, 31.0f, ChargePercent, Charging, true, (byte)96, 6.5f, Charging ? 0.8f : -0.6f,
                regs.SelectMany(BitConverter.GetBytes).ToArray());
        }

        static byte[] LedCalPayload()
        {
            var floats = Enumerable.Range(0, 4).SelectMany(rail =>
                new[] { 1.2f + rail * 0.1f, 12.0f, 11.9f }.Concat(Enumerable.Range(0, 30).Select(i => 0.5f + 0.01f * i + rail * 0.05f)));
            return P((byte)ResponseCode.OK, floats.SelectMany(BitConverter.GetBytes).ToArray());
        }

        byte[] ErrorCodesPayload() =>
            P(AssertedCode != null, Fix(AssertedCode ?? "", 8), (byte)ErrorCodes.Count,
                ErrorCodes.SelectMany(e => P(Fix(e.Code, 8), e.Count)).ToArray());

        byte[] PicturePayload(uint camera)
        {
            if (camera == (uint)CameraID.Fetch)
            {
                if (FetchIndex >= PictureFiles.Count)
                    return P((uint)PictureData.PicStatus.ERR_DEFAULT);
                var (name, data) = PictureFiles[FetchIndex++];
                return P((uint)PictureData.PicStatus.GET_PICTURE_OK, Encoding.UTF8.GetBytes(name), (byte)0, data);
            }
            var cam = PictureParams?.CamParams.FirstOrDefault(x => (uint)x.CameraID == camera);
            if (cam == null)
                return P((uint)PictureData.PicStatus.ERR_DEFAULT);
            int w = cam.FullFrame ? DeviceInterfaceLib.Constants.Constants.cameraMaxWidth : cam.Window.Width;
            int h = cam.FullFrame ? DeviceInterfaceLib.Constants.Constants.cameraMaxHeight : cam.Window.Height;
            if (cam.Decimate || cam.SubSample)
            {
                w >>= 1;
                h >>= 1;
            }
            var pixels = new byte[Math.Max(0, w * h)];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)((i % w + i / w) * 255 / Math.Max(1, w + h - 2));
            return P((uint)PictureData.PicStatus.GET_PICTURE_OK, pixels);
        }

        byte[] LogFilePayload(byte file)
        {
            string name = file switch
            {
                MessageConstants.CURRENT_LOG_FILE => "gchawk.log",
                MessageConstants.PREVIOUS_LOG_FILE => "gchawk.log.1",
                MessageConstants.SPECIAL_LOG_FILE => "scan.log",
                _ => null,
            };
            if (name == null)
                return P((byte)ResponseCode.NO_FILE);
            byte[] text = Encoding.UTF8.GetBytes(LogText ?? string.Join("\n",
                $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} {Name} {Serial} firmware {Firmware}: {name}",
                $"session {SessionNumber}, {ShotsThisSession} shots this session, {TotalShots} in all",
                $"tracker {(TrackerStarted ? "started" : "stopped")}, track mode {(TrackingMode)TrackMode}, log mode {LogMode}", ""));
            return P((byte)ResponseCode.OK, (uint)text.Length, Fix(name, MessageConstants.FILE_NAME_LEN), text);
        }

        byte SetCommunicationConfig(byte[] p)
        {
            bool disable = p[1] == 1, remove = p[100] == 1;
            string ssid = Str(p, 2, 33), psk = Str(p, 35, 65);
            if (p[0] == 3)
            {
                BluetoothEnabled = !disable;
                return (byte)ResponseCode.OK;
            }
            if (p[0] != 1)
                return (byte)ResponseCode.INVALID_PARAM;
            WifiEnabled = !disable;
            if (remove && ssid == "*")
                WifiNetworks.Clear();
            else if (remove)
                WifiNetworks.Remove(ssid);
            else if (ssid != "")
                WifiNetworks[ssid] = psk;
            return (byte)ResponseCode.OK;
        }

        string CommunicationConfigJson(byte iface)
        {
            var settings = new Dictionary<string, string> { ["enabled"] = (iface == 3 ? BluetoothEnabled : WifiEnabled) ? "true" : "false" };
            if (iface == 1)
            {
                var last = WifiNetworks.LastOrDefault();
                settings["ssid"] = last.Key ?? "";
                settings["psk"] = last.Value ?? "";
                settings["channel"] = WifiChannel.ToString();
            }
            return JsonSerializer.Serialize(settings, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        byte[] Decrypt(Conn c, byte[] data)
        {
            try
            {
                return c.HostKey == null ? data : dh_.DecryptGCQ(c.HostKey, data);
            }
            catch (CryptographicException)
            {
                return data;
            }
        }

        void Send(Conn c, ushort id, byte[] payload, bool encrypt = false)
        {
            if (c.Mute)
                return;
            if (encrypt)
            {
                payload = dh_.EncryptGCQ(c.HostKey, payload);
                id |= Message.Encrypted;
            }
            var m = new Message();
            m.Initialize(id, (uint)payload.Length);
            Buffer.BlockCopy(payload, 0, m.Data(), Message.HeaderSize, payload.Length);
            try
            {
                lock (c)
                    c.Stream.Write(m.Data());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }

        static void Later(int ms, Action action) => Task.Delay(ms).ContinueWith(_ => action());

        static string Str(byte[] p, int offset, int length) =>
            Encoding.UTF8.GetString(p, offset, length).Split('\0')[0];

        static byte[] Fix(string s, int length)
        {
            var b = new byte[length];
            byte[] src = Encoding.UTF8.GetBytes(s);
            Buffer.BlockCopy(src, 0, b, 0, Math.Min(length, src.Length));
            return b;
        }

        static byte[] P(params object[] parts)
        {
            var w = new BinaryWriter(new MemoryStream());
            foreach (object part in parts)
            {
                switch (part)
                {
                    case byte b: w.Write(b); break;
                    case bool b: w.Write((byte)(b ? 1 : 0)); break;
                    case ushort u: w.Write(u); break;
                    case uint u: w.Write(u); break;
                    case int i: w.Write(i); break;
                    case float f: w.Write(f); break;
                    case byte[] a: w.Write(a); break;
                    default: throw new ArgumentException("cannot write " + part?.GetType());
                }
            }
            return ((MemoryStream)w.BaseStream).ToArray();
        }
    }
}

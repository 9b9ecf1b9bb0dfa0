/*
 * Implements a device reached over TCP. Connect opens the socket with a timeout and starts a
 * background thread that passes everything it reads to the base class's data handler. Send writes
 * messages under a lock. The static QueryDevice runs a one-off request and response during
 * discovery and stores the host and port in the returned DeviceInfo, which Connect later reads
 * back.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Networking
{
    /// <summary>
    /// Carries one received message to the data handlers.
    /// </summary>
    public class DataReceivedArgs : EventArgs
    {
        public DataReceivedArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    /// <summary>
    /// A device on a TCP connection; Info.Aux1 holds its host and Info.Aux2 its port.
    /// </summary>
    class TCPDevice : Device
    {
        const int connectTimeoutMs_ = 2000;
        TcpClient client_;

        internal TCPDevice(DeviceInfo info) : base(info) { }

        public override bool Connect()
        {
            try
            {
                if (!IsConnected())
                {
                    client_ = new TcpClient();
                    // Waits up to 2 s. A connect still pending after that is abandoned by closing
                    // the client; one that fails throws an AggregateException, which is caught
                    // below.
                    if (!client_.ConnectAsync((string)Info.Aux1, (int)Info.Aux2).Wait(connectTimeoutMs_))
                    {
                        client_.Close();
                        return false;
                    }
                    // The thread gets this client object, so it keeps reading the socket it
                    // started with even if client_ is later replaced.
                    new Thread(ReadLoop) { IsBackground = true }.Start(client_);
                }
                // When already connected, the socket setup is skipped and the method goes straight
                // to the base connect.
                return base.Connect();
            }
            catch (Exception e)
            {
                Logger.Debug("DEVICE: TCP connect failed: " + e.Message);
                client_?.Close();
                return false;
            }
        }

        public override bool IsConnected() { return client_ != null && client_.Connected; }

        internal override void Send(Message message)
        {
            try
            {
                // The lock keeps messages sent from different threads from interleaving on the
                // stream; write failures are logged, not thrown.
                lock (this)
                {
                    client_?.GetStream().Write(message.Data());
                }
            }
            catch (Exception e)
            {
                Logger.Debug("DEVICE: TCP send failed: " + e.Message);
            }
        }

        internal override void CloseProtocol()
        {
            client_?.Close();
            base.CloseProtocol();
        }

        protected internal override bool Refresh() { return true; }

        private void ReadLoop(object client)
        {
            var buffer = new byte[64 * 1024];
            try
            {
                var stream = ((TcpClient)client).GetStream();
                int read;
                // Each chunk the socket returns, up to 64 KiB, becomes one Message. A return of 0
                // means the peer closed, and the loop ends.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    DataReceivedHandler(this, new DataReceivedArgs(new Message(buffer[..read])));
                }
            }
            catch (Exception e)
            {
                Logger.Debug("DEVICE: TCP read ended: " + e.Message);
            }
            ((TcpClient)client).Close();
        }

        /// <summary>
        /// Asks host:port with a GetDeviceInfoMessage; null when nothing answers.
        /// </summary>
        internal static async Task<DeviceInfo> QueryDevice(string endpoint, CancellationToken token)
        {
            try
            {
                int colon = endpoint.LastIndexOf(':');
                string host = endpoint.Substring(0, colon);
                int port = int.Parse(endpoint.Substring(colon + 1));
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token))
                using (var client = new TcpClient())
                {
                    // One 2 s limit covers the connect, the write and both reads, and the outer
                    // token can cancel sooner.
                    cts.CancelAfter(connectTimeoutMs_);
                    await client.ConnectAsync(host, port, cts.Token);
                    var stream = client.GetStream();
                    await stream.WriteAsync(new GetDeviceInfoMessage().Data(), cts.Token);
                    var header = new byte[Message.HeaderSize];
                    await stream.ReadExactlyAsync(header, cts.Token);
                    // The header is read first to learn the payload size, then exactly that many
                    // bytes are read after it into one buffer; a stream that ends early throws and
                    // gives null.
                    var response = new byte[Message.HeaderSize + new Message(header).SizeFromHeader()];
                    header.CopyTo(response, 0);
                    await stream.ReadExactlyAsync(response.AsMemory(Message.HeaderSize), cts.Token);
                    if (new Message(response).Type() != new GetDeviceInfoResponse().Type())
                    {
                        return null;
                    }
                    DeviceInfo info = new GetDeviceInfoResponse(response).GetDevice();
                    // Connect uses Aux1 and Aux2 as the host and port.
                    info.ConnectionType = ConnectType.Ethernet;
                    info.Aux1 = host;
                    info.Aux2 = port;
                    Logger.Debug("Found TCP Device: " + info.Serial + " at " + endpoint);
                    return info;
                }
            }
            catch (Exception e)
            {
                Logger.Debug("DEVICE: No device at " + endpoint + ": " + e.Message);
                return null;
            }
        }
    }
}

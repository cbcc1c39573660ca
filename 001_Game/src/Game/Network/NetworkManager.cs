/*
 * TCP connection to the game server. A worker thread reads frames (the 14-byte PacketHeader, then
 * the payload) into MessageSources on a PacketQueue, which the main thread drains through
 * GetMessage. Send writes a packet built in the shared PacketPayload.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Game.Startup;
using log4net;

namespace Game.Network
{
    /// <summary>
    /// One shared instance serves two threads: the receiver thread fills queue and sets lost, while
    /// the main thread drains queue, sends and drives reconnects from Update.
    /// </summary>
    public class NetworkManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NetworkManager));
        /// <summary>
        /// Created eagerly through the private constructor, so Instance is never null.
        /// </summary>
        private static readonly NetworkManager instance = new NetworkManager();

        public static NetworkManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Guards queue for the receiver's Push, GetMessage's Pop and Reset's swap.
        /// </summary>
        private readonly object queueLock = new object();
        private PacketQueue queue = new PacketQueue();
        private TcpClient client;
        private NetworkStream stream;
        private Thread receiver;
        private string host;
        private int port;
        private bool autoReconnect;
        /// <summary>
        /// Volatile because the receiver thread writes it and the main thread reads it.
        /// </summary>
        private volatile bool lost;
        /// <summary>
        /// Counts consecutive reconnect attempts; only a successful Connect sets it back to 0.
        /// </summary>
        private int reconnects;
        /// <summary>
        /// Realtime second before which Update won't retry; it starts at 0, so the first retry is
        /// immediate.
        /// </summary>
        private float nextReconnect;

        // The type of the reply that a sent packet waits for (0: none).
        public ushort SendWaitMsgId { get; private set; }

        public bool IsConnected
        {
            get { return client != null && client.Connected && !lost; }
        }

        private NetworkManager()
        {
        }

        public void Connect(string host, int port)
        {
            // Closing the old client ends the old receiver's read. Because the stream field is
            // replaced below, that thread's check against the field fails, so it doesn't mark the
            // new connection lost.
            Disconnect();
            this.host = host;
            this.port = port;
            lost = false;
            try
            {
                // client is assigned before the connect attempt, so after a failure it stays
                // non-null and Update can keep retrying.
                client = new TcpClient();
                client.NoDelay = true;
                client.Connect(host, port);
                stream = client.GetStream();
                receiver = new Thread(Receive);
                receiver.IsBackground = true;
                // The stream is passed in rather than read from the field, so the thread keeps
                // reading the stream it started with.
                receiver.Start(stream);
                log.InfoFormat("Connected to {0}:{1}", host, port);
                reconnects = 0;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Connect {0}:{1} failed: {2}", host, port, e.Message);
                lost = true;
            }
        }

        public void Disconnect()
        {
            if (client == null)
                return;
            log.Info("Disconnect");
            try
            {
                client.Close();
            }
            catch (Exception)
            {
            }
            // With client null, Update stops reconnecting until Connect is called again.
            client = null;
            stream = null;
        }

        // Drops the connection, the received messages and the awaited reply.
        public void Reset()
        {
            Disconnect();
            lock (queueLock)
            {
                // A new queue drops every undelivered message; the receiver pushes into whichever
                // queue is current, under the same lock.
                queue = new PacketQueue();
            }
            ResetSendWait();
        }

        public void uninit()
        {
            autoReconnect = false;
            Reset();
        }

        public void SetAutoReconnect(bool enable)
        {
            autoReconnect = enable;
        }

        // Called each frame: a lost connection is made again when auto reconnect is on, at most
        // ReconnectCount times in a row, ReconnectPeriod seconds apart.
        public void Update()
        {
            // Example: ReconnectCount 3 and ReconnectPeriod 5 give tries at the loss and 5 s and
            // 10 s later, then none until a connect succeeds. A failed Connect leaves client set
            // and lost true, which keeps this condition open.
            if (lost && client != null && autoReconnect && !string.IsNullOrEmpty(host)
                && reconnects < GameConfig2.Instance.ReconnectCount && UnityEngine.Time.realtimeSinceStartup >= nextReconnect)
            {
                reconnects++;
                nextReconnect = UnityEngine.Time.realtimeSinceStartup + GameConfig2.Instance.ReconnectPeriod;
                log.WarnFormat("Connection lost, reconnecting ({0})", reconnects);
                Connect(host, port);
            }
        }

        public MessageSource GetMessage()
        {
            lock (queueLock)
            {
                return queue.Pop();
            }
        }

        public void QueueUpdateFinished()
        {
        }

        public void ResetSendWait()
        {
            SendWaitMsgId = 0;
        }

        public bool Send(SentPacket packet)
        {
            // stream is null before the first Connect and after Disconnect, so nothing is built or
            // counted.
            if (packet == null || stream == null)
                return false;
            // Every Send reinitialises the one shared payload, so its contents belong to the
            // latest packet only.
            PacketPayload payload = PacketPayload.Instance;
            payload.Init(packet.GetPacketType(), packet.IsEnabled);
            packet.Write(payload);
            byte[] data = payload.ToArray();
            PacketStats.Instance.RecordSend(packet, payload);
            try
            {
                stream.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                log.ErrorFormat("Send {0} failed: {1}", packet.GetPacketType(), e.Message);
                // A failed write marks the connection lost, which lets Update reconnect if that is
                // enabled.
                lost = true;
                return false;
            }
            // An enabled packet waits for the reply of its own type.
            SendWaitMsgId = payload.LastRoleId;
            return true;
        }

        private void Receive(object state)
        {
            NetworkStream s = (NetworkStream)state;
            byte[] header = new byte[PacketHeader.HeaderSize()];
            try
            {
                while (ReadFully(s, header, header.Length))
                {
                    MessageSource msg = new MessageSource();
                    // BitConverter reads in machine byte order: bytes 0 to 3 hold the length, 4
                    // and 5 the type, and 7 and 8 the subtype; byte 6 is not read.
                    msg.SetLength(BitConverter.ToInt32(header, 0));
                    msg.SetType(BitConverter.ToUInt16(header, 4));
                    msg.SetSubType(BitConverter.ToUInt16(header, 7));
                    int size = msg.GetPayloadLength();
                    // A negative size throws into the catch below, which ends the loop.
                    if (size < 0)
                        throw new InvalidDataException("bad packet length " + msg.GetLength());
                    // A payload that fits takes a pooled buffer, which may be longer than size; a
                    // larger payload gets an array of exactly size bytes.
                    msg.Buffer = size <= BufferPool.BufferSize ? BufferPool.GetBuffer() : new byte[size];
                    // If the stream closes mid-payload, the partial message is dropped and reading
                    // stops.
                    if (!ReadFully(s, msg.Buffer, size))
                        break;
                    lock (queueLock)
                    {
                        // When Push refuses the message, it is logged and discarded, but reading
                        // continues.
                        if (!queue.Push(msg))
                            log.Error("Receive queue full, packet dropped");
                    }
                }
            }
            catch (Exception e)
            {
                log.WarnFormat("Receive stopped: {0}", e.Message);
            }
            // Only the thread of the current stream marks the connection lost; a thread left on a
            // replaced stream exits quietly.
            if (s == stream)
                lost = true;
        }

        private static bool ReadFully(NetworkStream s, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                // Read may return fewer bytes than asked, for example 10 of a 14-byte header and
                // then 4, hence the loop; 0 means the peer closed.
                int n = s.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }
    }
}

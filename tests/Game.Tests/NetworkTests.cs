/*
 * Exercises NetworkManager over loopback TCP. One test connects to a local GameServer and sends a
 * frame that has only a type. It polls for the frame that comes back and checks its type and
 * length. It then hands that frame to NetMessageDispatcher, which calls the handler registered for
 * the type. The other test accepts one connection and drops it, then turns on auto-reconnect and
 * pumps Update for the configured retry window. It counts the "Connection lost" events captured by
 * a memory appender and checks how far apart they are.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Game;
using Game.Network;
using Game.Startup;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// A packet with a type and no body, so the frame sent is its header alone.
        /// </summary>
        class Ping : SentPacket
        {
            public Ping(ushort type) { SetType(type); }
        }

        /// <summary>
        /// Binds port 0 so the system picks a free port, then releases it for the caller to bind.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Polls GetMessage every 10 ms for up to 5 s; a null result means nothing arrived in time.
        /// </summary>
        static MessageSource WaitMessage(NetworkManager net)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 5000)
            {
                MessageSource msg = net.GetMessage();
                if (msg != null) return msg;
                System.Threading.Thread.Sleep(10);
            }
            return null;
        }

        [Fact]
        public void SentFrameComesBackAndIsDispatchedToTheHandlerOfItsType()
        {
            int port = FreePort();
            TcpListener server = GameServer.Start(port);
            NetworkManager net = NetworkManager.Instance;
            try
            {
                net.Connect("127.0.0.1", port);
                Assert.True(net.IsConnected);
                Assert.True(net.Send(new Ping(4321)));
                // SendWaitMsgId holds the type just sent; after Reset it is expected back at 0,
                // checked once the finally block has run.
                Assert.Equal(4321, net.SendWaitMsgId);

                MessageSource msg = WaitMessage(net);
                Assert.NotNull(msg);
                Assert.Equal(4321, msg.GetPacketType());
                Assert.Equal(PacketHeader.HeaderSize(), msg.GetLength());

                int handled = -1;
                NetMessageDispatcher.Instance.RegisterHandler(4321, m => handled = m.GetLength());
                NetMessageDispatcher.Instance.Dispatch(msg);
                Assert.Equal(0, handled);
            }
            finally
            {
                net.Reset();
                server.Stop();
            }
            Assert.Equal(0, net.SendWaitMsgId);
        }

        [Fact]
        public void LostServerIsTriedReconnectCountTimesReconnectPeriodApartThenLeft()
        {
            if (Game.Platform.Interface.Instance == null)
                Game.Platform.Interface.Create();
            GameConfig2 config = GameConfig2.Instance;
            config.Init(); // Data/config/gameconfig.xml
            int port = FreePort();
            var server = new TcpListener(IPAddress.Loopback, port);
            server.Start();
            Client.Instance.ConfigureLogging();
            var tries = new MemoryAppender();
            var logger = (Logger)LogManager.GetLogger(typeof(NetworkManager)).Logger;
            logger.AddAppender(tries);
            NetworkManager net = NetworkManager.Instance;
            try
            {
                net.Connect("127.0.0.1", port);
                // Accepting and closing the one connection, then stopping the listener, leaves
                // nothing to reconnect to, so every attempt fails.
                server.AcceptTcpClient().Close();
                server.Stop();
                net.SetAutoReconnect(true);
                // The window is ReconnectCount × ReconnectPeriod plus 0.5 s; for example, 3 tries
                // 2 s apart give 6.5 s of Update calls, one every 10 ms.
                for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < config.ReconnectCount * config.ReconnectPeriod + 0.5;)
                {
                    net.Update();
                    System.Threading.Thread.Sleep(10);
                }
            }
            finally
            {
                logger.RemoveAppender(tries);
                net.uninit();
            }
            var at = tries.GetEvents().Where(e => e.RenderedMessage.StartsWith("Connection lost")).Select(e => e.TimeStamp).ToList();
            Assert.Equal((int)config.ReconnectCount, at.Count);
            // The first and last attempts must be at least (count − 1) periods apart, less 50 ms
            // of slack; with 3 tries 2 s apart that is 3.95 s.
            Assert.True((at[at.Count - 1] - at[0]).TotalSeconds >= (at.Count - 1) * config.ReconnectPeriod - 0.05);
        }
    }
}

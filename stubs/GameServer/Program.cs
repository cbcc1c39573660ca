// Plain stand-in for the game server: it listens on 127.0.0.1 at the port of the first server in
// Data/config/serverlist.xml (or the port given as argument) and answers each frame (the 14-byte
// little-endian header, then the body) with a frame of the same type and body. The game's own
// server, its protocol and its logic are not rebuilt.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

public static class GameServer
{
    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : PortFromServerList();
        TcpListener listener = Start(port);
        Console.WriteLine("GameServer: listening on 127.0.0.1:{0}", port);
        Thread.Sleep(Timeout.Infinite);
        listener.Stop();
        return 0;
    }

    static int PortFromServerList()
    {
        var doc = new XmlDocument();
        doc.Load(Path.Combine(AppContext.BaseDirectory, "../../../../../Data/config/serverlist.xml"));
        string ports = ((XmlElement)doc.SelectSingleNode("//server[@port]")).GetAttribute("port");
        return int.Parse(ports.Split('|')[0]);
    }

    // Accepts connections on a background thread until the listener stops.
    public static TcpListener Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Echo(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { } // stopped
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Echo(TcpClient client)
    {
        using (client)
        using (NetworkStream s = client.GetStream())
        {
            var header = new byte[14];
            try
            {
                while (Read(s, header))
                {
                    int length = BitConverter.ToInt32(header, 0);
                    if (length < header.Length) break;
                    var body = new byte[length - header.Length];
                    if (!Read(s, body)) break;
                    Console.WriteLine("GameServer: frame type {0}, {1} bytes", BitConverter.ToUInt16(header, 4), length);
                    s.Write(header, 0, header.Length);
                    s.Write(body, 0, body.Length);
                }
            }
            catch (IOException) { }
        }
    }

    static bool Read(NetworkStream s, byte[] buffer)
    {
        for (int read = 0; read < buffer.Length;)
        {
            int n = s.Read(buffer, read, buffer.Length - read);
            if (n <= 0) return false;
            read += n;
        }
        return true;
    }
}

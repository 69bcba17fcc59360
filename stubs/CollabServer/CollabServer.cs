// Stand-in for the collaboration server that viewers link to (Collaboration and CollabConnection):
// TCP on 127.0.0.1:5225, one line per message. Greets each client with HDSK|<name>|<version>,
// sends every client the user list USER|<user>|<user>... when one joins or leaves (a user is
// named by its address and port), and relays each GROUP|<message> line from one client to all
// the others. Start: CollabServer.exe [name]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class CollabServer : IDisposable
{
    public const int Port = 5225;
    public const string Version = "1.0";

    class Client
    {
        public TcpClient Tcp;
        public TextWriter Out;
        public string User;
    }

    readonly string name;
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
    readonly List<Client> clients = new List<Client>();

    public static int Main(string[] args)
    {
        CollabServer server = Start(args.Length > 0 ? args[0] : "CollabServer");
        Console.WriteLine("Collaboration server " + server.name + " on 127.0.0.1:" + Port);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>Listens and serves on background threads until disposed.</summary>
    public static CollabServer Start(string name)
    {
        CollabServer server = new CollabServer(name);
        server.listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        server.listener.Start();
        new Thread(server.Accept) { IsBackground = true }.Start();
        return server;
    }

    CollabServer(string name)
    {
        this.name = name;
    }

    /// <summary>The users connected now.</summary>
    public string[] Users
    {
        get
        {
            lock (clients)
            {
                return clients.ConvertAll(c => c.User).ToArray();
            }
        }
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException)
        {
            // The listener was stopped.
        }
        catch (ObjectDisposedException)
        {
        }
    }

    void Serve(TcpClient tcp)
    {
        Client client = new Client { Tcp = tcp, Out = new StreamWriter(tcp.GetStream()), User = tcp.Client.RemoteEndPoint.ToString() };
        client.Out.NewLine = "\n";
        lock (clients)
        {
            clients.Add(client);
            Send(client, "HDSK|" + name + "|" + Version);
            SendUsers();
        }
        try
        {
            TextReader reader = new StreamReader(tcp.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("GROUP|"))
                {
                    lock (clients)
                    {
                        foreach (Client other in clients.ToArray())
                        {
                            if (other != client)
                            {
                                Send(other, line);
                            }
                        }
                    }
                }
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        lock (clients)
        {
            if (clients.Remove(client))
            {
                SendUsers();
            }
        }
        tcp.Close();
    }

    void SendUsers()
    {
        string users = "USER|" + string.Join("|", clients.ConvertAll(c => c.User).ToArray());
        foreach (Client c in clients.ToArray())
        {
            Send(c, users);
        }
    }

    void Send(Client c, string line)
    {
        try
        {
            c.Out.WriteLine(line);
            c.Out.Flush();
        }
        catch (IOException)
        {
            // A client that has gone is dropped when its reader ends.
        }
        catch (ObjectDisposedException)
        {
        }
    }

    /// <summary>Stops listening and closes every client's connection.</summary>
    public void Dispose()
    {
        listener.Stop();
        lock (clients)
        {
            foreach (Client c in clients)
            {
                c.Tcp.Close();
            }
            clients.Clear();
        }
    }
}

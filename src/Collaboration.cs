using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class Collaboration : MonoBehaviour
{
	public string Address;

	private TcpClient Client;

	private Thread MonitorThread;

	private void Start()
	{
		// Networking runs on a separate thread, so only thread-safe calls such as Debug.Log may be
		// made from it.
		MonitorThread = new Thread(ClientThread);
		MonitorThread.Start();
	}

	private void OnDestroy()
	{
		if (MonitorThread != null)
		{
			MonitorThread.Abort();
			MonitorThread = null;
		}
		if (Client != null)
		{
			Client.Close();
		}
	}

	/// <summary>
	/// Reconnects until destroyed; a closed connection reconnects at once, only a failed connect
	/// waits 10 seconds. Mono can lose an abort that lands while an exception is handled, so the
	/// loop also ends once OnDestroy has cleared MonitorThread.
	/// </summary>
	private void ClientThread()
	{
		while (MonitorThread != null)
		{
			try
			{
				Client = new TcpClient();
				Client.Connect(IPAddress.Parse(Address), 5225);
				try
				{
					Stream stream = Client.GetStream();
					TextReader textReader = new StreamReader(stream);
					TextWriter textWriter = new StreamWriter(stream);
					while (true)
					{
						string line = textReader.ReadLine();
						if (line == null)
						{
							break;
						}
						// Messages are pipe-separated lines with a tag first; an HDSK line with
						// fewer than three parts throws and drops the connection.
						string[] parts = line.Split('|');
						if (parts[0] == "HDSK")
						{
							Debug.Log("Logged Into " + parts[1] + " version " + parts[2]);
							textWriter.Flush();
						}
						if (parts[0] == "USER")
						{
							Debug.Log("Got New User List");
							Debug.Log(line);
						}
					}
				}
				catch (Exception ex)
				{
					Debug.Log(ex.Message + " " + ex.StackTrace);
				}
				Client.Close();
			}
			catch (Exception ex)
			{
				Debug.Log("Failed. Delaying and trying again. - " + ex.Message);
				Thread.Sleep(10000);
			}
		}
	}
}

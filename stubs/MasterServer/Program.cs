// Stand-in for the engine maker's master server program: the host list that the client in
// stubs/UnityEngine/MasterServer.cs talks to. It keeps the host list in memory only. It does no
// NAT facilitation, has no connection tester, keeps nothing between runs and listens on loopback
// (127.0.0.1) only.
//
// Plain text lines ("\n"), tab-separated, over TCP. A game host sends
// REGISTER gameType gameName comment useNat, then UPDATE port connectedPlayers playerLimit
// passwordProtected whenever these change, and stays listed while its connection lasts. A client
// sends LIST gameType and gets one HOST line per registered host of that type that has sent an
// UPDATE, then END.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class HostList
{
	sealed class Host
	{
		public string gameType, gameName, comment, ip, useNat;
		public string[] update;
	}

	static readonly List<Host> hosts = new List<Host>();

	public static void Main(string[] args)
	{
		TcpListener listener = Start(args.Length > 0 ? int.Parse(args[0]) : 23466);
		Console.WriteLine("master server listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Starts listening on 127.0.0.1:port and serves on background threads until the listener is stopped.</summary>
	public static TcpListener Start(int port)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
			{
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(TcpClient client)
	{
		Host host = null;
		try
		{
			using (client)
			{
				StreamReader r = new StreamReader(client.GetStream());
				StreamWriter w = new StreamWriter(client.GetStream()) { NewLine = "\n" };
				string ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
				for (string line = r.ReadLine(); line != null; line = r.ReadLine())
				{
					string[] f = line.Split('\t');
					if (f[0] == "REGISTER" && f.Length == 5 && host == null)
					{
						host = new Host { gameType = f[1], gameName = f[2], comment = f[3], useNat = f[4], ip = ip };
						lock (hosts)
							hosts.Add(host);
						Console.WriteLine("register " + host.gameType + " \"" + host.gameName + "\" from " + ip);
					}
					else if (f[0] == "UPDATE" && f.Length == 5 && host != null)
					{
						lock (hosts)
							host.update = f;
					}
					else if (f[0] == "LIST" && f.Length == 2)
					{
						List<string> answer = new List<string>();
						lock (hosts)
						{
							foreach (Host h in hosts)
								if (h.gameType == f[1] && h.update != null)
									answer.Add(string.Join("\t", "HOST", h.gameName, h.comment, h.ip, h.update[1], h.update[2],
										h.update[3], h.update[4], h.useNat));
						}
						Console.WriteLine("list " + f[1] + ": " + answer.Count + " host(s)");
						foreach (string a in answer)
							w.WriteLine(a);
						w.WriteLine("END");
						w.Flush();
						return;
					}
				}
			}
		}
		catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
		{
		}
		finally
		{
			if (host != null)
			{
				lock (hosts)
					hosts.Remove(host);
				Console.WriteLine("unregister " + host.gameType + " \"" + host.gameName + "\"");
			}
		}
	}
}

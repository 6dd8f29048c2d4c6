// Stand-in for the engine: the master server client. It talks plain text lines over TCP to the
// master server stand-in (stubs/MasterServer) at MasterServer.ipAddress:port, which must be this
// machine. A registered host keeps its connection open and sends its player count as it changes;
// there is no NAT facilitation and no host list filtering beyond the game type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace UnityEngine
{
	public sealed class HostData
	{
		public string gameName;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
		public bool useNat, passwordProtected;
	}

	public static class MasterServer
	{
		public static string ipAddress = string.Empty;
		public static int port = 23466;
		public static bool dedicatedServer;
		static TcpClient registration;
		static StreamWriter registered;
		static string lastUpdate;
		static HostData[] hosts = new HostData[0];

		static TcpClient Open()
		{
			if (!Network.IsLocal(ipAddress))
				throw new SocketException((int)SocketError.HostUnreachable);
			return new TcpClient(ipAddress, port);
		}

		static void Failed(Exception e)
		{
			Debug.Log("Failed to connect to master server at " + ipAddress + ":" + port + " (" + e.Message + ")");
			Engine.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed);
		}

		/// <summary>The host stays listed while this connection lasts.</summary>
		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			UnregisterHost();
			try
			{
				registration = Open();
				registered = new StreamWriter(registration.GetStream()) { AutoFlush = true, NewLine = "\n" };
				registered.WriteLine(string.Join("\t", "REGISTER", gameTypeName, gameName, comment, Network.useNat ? 1 : 0));
				lastUpdate = null;
				Tick();
			}
			catch (Exception e) when (e is SocketException || e is IOException)
			{
				registration = null;
				Failed(e);
			}
		}

		public static void UnregisterHost()
		{
			registration?.Close();
			registration = null;
		}

		/// <summary>Sends the host's port, players, limit and password flag when one of them changed.</summary>
		internal static void Tick()
		{
			if (registration == null)
				return;
			int self = dedicatedServer ? 0 : 1;
			string update = string.Join("\t", "UPDATE", Network.listenPort, Network.connections + self,
				Network.maxPlayers + self, Network.incomingPassword.Length > 0 ? 1 : 0);
			if (update == lastUpdate)
				return;
			lastUpdate = update;
			try { registered.WriteLine(update); }
			catch (IOException e) { UnregisterHost(); Failed(e); }
		}

		/// <summary>Asks for the hosts of this game type; PollHostList gives them.</summary>
		public static void RequestHostList(string gameTypeName)
		{
			try
			{
				using (TcpClient c = Open())
				{
					StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true, NewLine = "\n" };
					StreamReader r = new StreamReader(c.GetStream());
					w.WriteLine("LIST\t" + gameTypeName);
					List<HostData> list = new List<HostData>();
					for (string line = r.ReadLine(); line != null && line != "END"; line = r.ReadLine())
					{
						string[] f = line.Split('\t');
						list.Add(new HostData
						{
							gameName = f[1], ip = new[] { f[3] }, port = int.Parse(f[4]),
							connectedPlayers = int.Parse(f[5]), playerLimit = int.Parse(f[6]), passwordProtected = f[7] == "1", useNat = f[8] == "1"
						});
					}
					hosts = list.ToArray();
				}
			}
			catch (Exception e) when (e is SocketException || e is IOException)
			{
				Failed(e);
			}
		}

		public static HostData[] PollHostList() => hosts;
	}
}

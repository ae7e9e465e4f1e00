// Stand-in for the engine's networking (UnityEngine): all in this process, with no traffic. A
// server is this process; the master server's host list is a file in the data folder, so a game
// hosted by one run is listed in another under this run's address (a setting); a connect to a
// listed host succeeds when its password fits; RPCs run here for the modes that include this process. WWW reads file:// addresses and
// the community sign-in stand-in, and fails for every other address as an unreachable host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, ConnectionBanned = 22, InvalidPassword = 23 }
	public enum NetworkDisconnection { Disconnected = 19, LostConnection = 20 }
	public enum RPCMode { Server, Others, All, OthersBuffered = 5, AllBuffered }
	public enum ConnectionTesterStatus
	{
		Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchThrough = 1,
		PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public struct NetworkPlayer
	{
		internal int index;
		public string ipAddress { get { return Network.address; } }
		public int port { get { return 38038 + index; } }
		public override string ToString() { return index.ToString(); }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
	}

	public struct NetworkViewID
	{
		internal int id;
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public class NetworkView : Behaviour
	{
		static int lastID;
		NetworkViewID id;
		internal NetworkPlayer owner;
		public NetworkViewID viewID { get { if (id.id == 0) id.id = ++lastID; return id; } }
		public bool isMine { get { return owner == Network.player; } }

		/// <summary>Runs the [RPC] method on this object when the mode includes this process.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer;
			if (!here) return;
			foreach (var b in gameObject.components.OfType<MonoBehaviour>().ToList())
			{
				var m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetCustomAttribute<RPC>() != null);
				if (m == null) continue;
				try { m.Invoke(b, args); }
				catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
			}
		}
	}

	public static class Network
	{
		public static bool useNat;
		public static string incomingPassword = string.Empty;
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static NetworkPlayer player { get; private set; }
		public static NetworkPlayer[] connections { get; private set; } = new NetworkPlayer[0];
		internal static int maxConnections;
		internal static string address { get { return Engine.Address; } }
		static readonly List<Action> events = new List<Action>();

		internal static void Reset()
		{
			isServer = isClient = false;
			player = new NetworkPlayer();
			connections = new NetworkPlayer[0];
			incomingPassword = string.Empty;
			events.Clear();
			MasterServer.Reset();
		}

		/// <summary>Delivers the network events of the last frame, as the engine does before Update.</summary>
		internal static void Pump()
		{
			var due = events.ToList();
			events.Clear();
			foreach (var e in due) e();
		}

		public static bool HavePublicAddress() { return Engine.ConnectionStatus >= ConnectionTesterStatus.PublicIPIsConnectable; }
		public static ConnectionTesterStatus TestConnection() { return Engine.ConnectionStatus; }
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return Engine.ConnectionStatus; }
		public static ConnectionTesterStatus TestConnectionNAT() { return Engine.ConnectionStatus; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			isServer = true;
			maxConnections = connections;
			events.Add(() => Engine.SendToAll("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return Connect(new[] { IP }, remotePort, password); }
		public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password)
		{
			HostData host = MasterServer.Listed().FirstOrDefault(h => IPs.Contains(h.ip[0]) && h.port == remotePort);
			NetworkConnectionError error = host == null ? NetworkConnectionError.ConnectionFailed
				: host.password != string.Empty && host.password != password ? NetworkConnectionError.InvalidPassword
				: host.connectedPlayers >= host.playerLimit ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
			events.Add(() =>
			{
				if (error != NetworkConnectionError.NoError) { Engine.SendToAll("OnFailedToConnect", error, true); return; }
				isClient = true;
				player = new NetworkPlayer { index = 1 };
				connections = new[] { new NetworkPlayer() };
				Engine.SendToAll("OnConnectedToServer");
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect(int timeout)
		{
			if (!isServer && !isClient) return;
			isServer = isClient = false;
			connections = new NetworkPlayer[0];
			events.Add(() => Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected, true));
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			var g = (GameObject)Object.Instantiate(prefab, position, rotation);
			foreach (NetworkView v in g.GetComponentsInChildren(typeof(NetworkView))) v.owner = player;
			return g;
		}

		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)))
				if (v.owner == playerID) Object.Destroy(v.gameObject);
		}

		/// <summary>No buffered call leaves this process, so there is none to remove.</summary>
		public static void RemoveRPCs(NetworkPlayer playerID) { }
	}

	public class HostData
	{
		public bool useNat, passwordProtected;
		public string gameType, gameName, comment;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
		internal string password;
		internal int pid;
	}

	/// <summary>The host list is a file in the data folder shared by every run; hosts of ended runs are left out.</summary>
	public static class MasterServer
	{
		static List<HostData> received = new List<HostData>();
		static string FilePath { get { return Path.Combine(Engine.DataFolder, "hostlist.txt"); } }

		internal static void Reset() { received.Clear(); UnregisterHost(); }

		internal static List<HostData> Listed()
		{
			if (!File.Exists(FilePath)) return new List<HostData>();
			return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 10).Select(f => new HostData
			{
				gameType = f[0], gameName = f[1], comment = f[2], ip = new[] { f[3] }, port = int.Parse(f[4]), password = f[5],
				passwordProtected = f[5] != string.Empty, playerLimit = int.Parse(f[6]), connectedPlayers = int.Parse(f[7]),
				useNat = f[8] == "True", pid = int.Parse(f[9])
			}).Where(h => Alive(h.pid)).ToList();
		}

		static bool Alive(int pid)
		{
			try { return !System.Diagnostics.Process.GetProcessById(pid).HasExited; }
			catch (ArgumentException) { return false; }
		}

		static void Write(IEnumerable<HostData> hosts)
		{
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllLines(FilePath, hosts.Select(h => string.Join("\t", h.gameType, h.gameName, h.comment, h.ip[0], h.port, h.password,
				h.playerLimit, h.connectedPlayers, h.useNat, h.pid)));
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
			var hosts = Listed().Where(h => h.pid != Environment.ProcessId).ToList();
			hosts.Add(new HostData
			{
				gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { Network.address }, port = 38038,
				password = Network.incomingPassword ?? string.Empty, playerLimit = Network.maxConnections + 1,
				connectedPlayers = 1 + Network.connections.Length, useNat = Network.useNat, pid = Environment.ProcessId
			});
			Write(hosts);
		}

		public static void UnregisterHost()
		{
			var hosts = Listed();
			if (hosts.Any(h => h.pid == Environment.ProcessId)) Write(hosts.Where(h => h.pid != Environment.ProcessId));
		}

		public static void RequestHostList(string gameTypeName) { received = Listed().Where(h => h.gameType == gameTypeName).ToList(); }
		public static HostData[] PollHostList() { return received.ToArray(); }
		public static void ClearHostList() { received.Clear(); }
	}

	public class WWW
	{
		public string text = string.Empty, error;
		public bool isDone { get { return true; } }
		public AssetBundle assetBundle { get { return null; } }

		/// <summary>Completes at once: there is no download to wait for.</summary>
		public WWW(string url)
		{
			if (url.StartsWith("file://"))
			{
				try { text = File.ReadAllText(new Uri(url).LocalPath); }
				catch (IOException e) { error = e.Message; }
			}
			else if (CommunitySignIn.Answer(url, out string reply)) text = reply;
			else error = "Couldn't resolve host name";
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}

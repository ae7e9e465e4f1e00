// Stand-in for the engine's networking (UnityEngine) between the runs on this machine: the master
// server's host list is a file in the data folder, so a game hosted by one run is listed in another
// under this run's address (a setting) with the loopback port it listens on; a connect to a listed
// host is let in when its password fits and the game has room; RPCs, instantiations, destroys and
// the owned objects' moves reach the runs they name. WWW reads file:// addresses and the community
// sign-in stand-in, and fails for every other address as an unreachable host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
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
		internal string address;
		public string ipAddress { get { return address ?? Network.address; } }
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

	/// <summary>
	/// Scene views get the same ID in every run (by level and order); Network.Instantiate gives IDs from
	/// the owner's range; any other view gets a local one.
	/// </summary>
	public class NetworkView : Behaviour
	{
		static int lastLocalID;
		internal NetworkViewID id;
		internal NetworkPlayer owner;
		internal bool networked;
		internal Vector3 sentPosition;
		internal Quaternion sentRotation;
		public NetworkViewID viewID { get { if (id.id == 0) id.id = --lastLocalID; return id; } }
		public bool isMine { get { return owner == Network.player; } }

		/// <summary>Runs the [RPC] method here when the mode includes this run, and sends it to the runs it names.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer) Invoke(name, args);
			Network.Send(null, Network.player.index, mode, "rpc", viewID.id.ToString(), name, Network.Encode(args));
		}

		internal void Invoke(string name, object[] args)
		{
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

	/// <summary>
	/// Runs on this machine meet over loopback sockets: a server listens on a port that its host-list
	/// entry publishes, lets a joiner in at once (even between its frames), and relays what each client
	/// sends to the others, keeping the buffered calls for later joiners. Each frame starts by taking
	/// the network events and the messages that have arrived.
	/// </summary>
	public static class Network
	{
		public static bool useNat;
		public static string incomingPassword = string.Empty;
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static NetworkPlayer player { get; private set; }
		public static NetworkPlayer[] connections { get { lock (sync) return links.Select(l => l.player).ToArray(); } }
		internal static int maxConnections, port;
		internal static string address { get { return Engine.Address; } }

		/// <summary>Another run's socket; small messages go out at once (no Nagle delay).</summary>
		internal class Link
		{
			public TcpClient socket;
			public NetworkPlayer player;
			public List<byte> pending = new List<byte>();
			public Link(TcpClient socket) { this.socket = socket; socket.NoDelay = true; }
		}

		static readonly object sync = new object();
		static readonly List<Action> events = new List<Action>();
		static readonly List<Link> links = new List<Link>();
		static readonly List<(int owner, string line)> buffered = new List<(int, string)>();
		static TcpListener listener;
		static int lastPlayer, lastViewID;

		internal static void Reset()
		{
			Close();
			incomingPassword = string.Empty;
			lock (sync) events.Clear();
			MasterServer.Reset();
		}

		/// <summary>Shuts this run's sockets, as a quitting run does.</summary>
		internal static void Close()
		{
			lock (sync)
			{
				foreach (var l in links) Drop(l);
				links.Clear();
				buffered.Clear();
				listener?.Stop();
				listener = null;
				isServer = isClient = false;
				player = new NetworkPlayer();
			}
		}

		static void Drop(Link l) { l.socket.Close(); }

		static void Later(Action a) { lock (sync) events.Add(a); }

		/// <summary>
		/// Delivers the network events and the messages that arrived, and a closed link's leaving; then
		/// sends the owned views' moves every tenth frame.
		/// </summary>
		internal static void Pump()
		{
			List<Action> due;
			List<Link> open;
			lock (sync) { due = events.ToList(); events.Clear(); open = links.ToList(); }
			foreach (var e in due) e();
			foreach (var l in open)
			{
				bool ended = Fill(l, false);
				for (string line; (line = NextLine(l)) != null;) Receive(l, line);
				if (ended) Leave(l);
			}
			if (Engine.frameCount % 10 != 0 || !isServer && !isClient) return;
			foreach (var v in Views().Where(v => v.networked && v.isMine).ToList())
			{
				var t = v.transform;
				if (t.position == v.sentPosition && t.rotation == v.sentRotation) continue;
				v.sentPosition = t.position;
				v.sentRotation = t.rotation;
				Send(null, player.index, RPCMode.Others, "pos", v.id.id.ToString(), Encode(new object[] { t.position, t.rotation }));
			}
		}

		static IEnumerable<NetworkView> Views() { return Engine.SceneObjects().SelectMany(g => g.components).OfType<NetworkView>().Where(v => !v.destroyed); }
		static NetworkView View(string id) { return Views().FirstOrDefault(v => v.viewID.id == int.Parse(id)); }

		/// <summary>
		/// Sends a message to the runs that mode names: a client to its server, a server to its clients but
		/// the one it came from. A buffered one is kept for later joiners, under the player who sent it.
		/// </summary>
		internal static void Send(Link from, int sender, RPCMode mode, params string[] fields)
		{
			string line = string.Join("\t", fields.Select(Escape)) + "\t" + sender + "\t" + (int)mode;
			lock (sync)
			{
				if (isClient && from == null) Write(links[0], line);
				if (!isServer || mode == RPCMode.Server) return;
				foreach (var l in links.Where(l => l != from)) Write(l, line);
				if (mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered) buffered.Add((sender, line));
			}
		}

		/// <summary>Writes the lines in one send, so they arrive together.</summary>
		static void Write(Link l, params string[] lines)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(lines.Select(x => x + "\n")));
			try { l.socket.GetStream().Write(bytes, 0, bytes.Length); }
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
		}

		/// <summary>Takes what has arrived on the link (or, waiting, the next bytes); true when it has closed.</summary>
		static bool Fill(Link l, bool wait)
		{
			try
			{
				while (wait || l.socket.Client.Poll(0, SelectMode.SelectRead))
				{
					var bytes = new byte[Math.Max(1, l.socket.Available)];
					int n = l.socket.GetStream().Read(bytes, 0, bytes.Length);
					if (n == 0) return true;
					l.pending.AddRange(bytes.Take(n));
					if (wait) return false;
				}
				return false;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is InvalidOperationException) { return true; }
		}

		static string NextLine(Link l)
		{
			int end = l.pending.IndexOf((byte)'\n');
			if (end < 0) return null;
			string line = Encoding.UTF8.GetString(l.pending.GetRange(0, end).ToArray());
			l.pending.RemoveRange(0, end + 1);
			return line;
		}

		/// <summary>The first line from the other side, waited for up to five seconds.</summary>
		static string FirstLine(Link l)
		{
			l.socket.ReceiveTimeout = 5000;
			string line;
			while ((line = NextLine(l)) == null)
				if (Fill(l, true)) return null;
			return line;
		}

		/// <summary>A link that closed: a client left its server, or the server went.</summary>
		static void Leave(Link l)
		{
			lock (sync) { if (!links.Remove(l)) return; }
			Drop(l);
			if (isServer) Engine.SendToAll("OnPlayerDisconnected", l.player, true);
			else if (isClient)
			{
				isClient = false;
				Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected, true);
			}
		}

		/// <summary>A message from another run: it acts here, and a server passes it on.</summary>
		static void Receive(Link from, string line)
		{
			var f = line.Split('\t').Select(Unescape).ToArray();
			int sender = int.Parse(f[f.Length - 2]);
			var mode = (RPCMode)int.Parse(f[f.Length - 1]);
			if (isServer) Send(from, sender, mode, f.Take(f.Length - 2).ToArray());
			if (f[0] == "rpc") View(f[1])?.Invoke(f[2], Decode(f[3]));
			else if (f[0] == "inst") Make(f[1], new NetworkPlayer { index = sender, address = f[2] }, f[3], f[4]);
			else if (f[0] == "pos" && View(f[1]) is NetworkView v)
			{
				var at = Decode(f[2]);
				v.transform.position = (Vector3)at[0];
				v.transform.rotation = (Quaternion)at[1];
			}
			else if (f[0] == "destroy" && View(f[1]) is NetworkView gone) Object.Destroy(gone.gameObject);
			else if (f[0] == "destroyplayer") DestroyOwned(int.Parse(f[1]));
		}

		public static bool HavePublicAddress() { return Engine.ConnectionStatus >= ConnectionTesterStatus.PublicIPIsConnectable; }
		public static ConnectionTesterStatus TestConnection() { return Engine.ConnectionStatus; }
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return Engine.ConnectionStatus; }
		public static ConnectionTesterStatus TestConnectionNAT() { return Engine.ConnectionStatus; }

		/// <summary>Listens on a loopback port; a joiner is let in at once when its password fits and there is room.</summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			Close();
			isServer = true;
			maxConnections = connections;
			player = new NetworkPlayer { address = address };
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			var listening = listener;
			new Thread(() =>
			{
				try { while (true) Admit(listening.AcceptTcpClient()); }
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
			}) { IsBackground = true }.Start();
			Later(() => Engine.SendToAll("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		/// <summary>Answers a joiner's hello: refused, or welcome with the buffered calls since the game began.</summary>
		static void Admit(TcpClient socket)
		{
			var l = new Link(socket);
			var hello = FirstLine(l)?.Split('\t').Select(Unescape).ToArray();
			lock (sync)
			{
				var refusal = hello == null || hello.Length < 3 ? NetworkConnectionError.ConnectionFailed
					: incomingPassword != string.Empty && hello[2] != incomingPassword ? NetworkConnectionError.InvalidPassword
					: links.Count >= maxConnections ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
				if (refusal != NetworkConnectionError.NoError) { Write(l, refusal.ToString()); socket.Close(); return; }
				l.player = new NetworkPlayer { index = ++lastPlayer, address = hello[1] };
				links.Add(l);
				events.Add(() => Engine.SendToAll("OnPlayerConnected", l.player, true));
				Write(l, new[] { "welcome\t" + l.player.index }.Concat(buffered.Select(b => b.line)).ToArray());
			}
		}

		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return Connect(new[] { IP }, remotePort, password); }
		/// <summary>Reaches the listed host at one of the addresses; its answer arrives as a network event in the next frame.</summary>
		public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password)
		{
			Close();
			HostData host = MasterServer.Listed().FirstOrDefault(h => IPs.Contains(h.ip[0]) && h.port == remotePort);
			string answer = null;
			var l = new Link(new TcpClient()) { player = new NetworkPlayer { address = host?.ip[0] } };
			try
			{
				if (host != null && host.endpoint != 0)
				{
					l.socket.Connect(IPAddress.Loopback, host.endpoint);
					Write(l, string.Join("\t", "hello", Escape(address), Escape(password ?? string.Empty)));
					answer = FirstLine(l);
				}
			}
			catch (SocketException) { }
			if (answer == null || !answer.StartsWith("welcome\t"))
			{
				Drop(l);
				var error = Enum.TryParse(answer, out NetworkConnectionError refused) ? refused : NetworkConnectionError.ConnectionFailed;
				Later(() => Engine.SendToAll("OnFailedToConnect", error, true));
				return NetworkConnectionError.NoError;
			}
			lock (sync) links.Add(l);
			Later(() =>
			{
				isClient = true;
				player = new NetworkPlayer { index = int.Parse(answer.Split('\t')[1]), address = address };
				Engine.SendToAll("OnConnectedToServer");
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect(int timeout)
		{
			if (!isServer && !isClient) return;
			Close();
			Later(() => Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected, true));
		}

		/// <summary>Makes the object here, owned by this run, and in every other run with the same view IDs.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			string ids = string.Join(",", ((GameObject)prefab).GetComponentsInChildren(typeof(NetworkView)).Select(v => (player.index + 1) * 100000 + ++lastViewID));
			string at = Encode(new object[] { position, rotation });
			var g = Make(prefab.name, player, ids, at);
			Send(null, player.index, RPCMode.OthersBuffered, "inst", prefab.name, player.ipAddress, ids, at);
			return g;
		}

		static GameObject Make(string prefab, NetworkPlayer owner, string ids, string at)
		{
			var g = Engine.Clone(Engine.objects.First(o => o.prefab && o.name == prefab));
			var place = Decode(at);
			g.transform.position = (Vector3)place[0];
			g.transform.rotation = (Quaternion)place[1];
			var id = ids.Split(',').Select(int.Parse).GetEnumerator();
			foreach (NetworkView v in g.GetComponentsInChildren(typeof(NetworkView)))
			{
				id.MoveNext();
				v.id.id = id.Current;
				v.owner = owner;
				v.networked = true;
			}
			Engine.Activate(g);
			return g;
		}

		public static void Destroy(GameObject gameObject)
		{
			Object.Destroy(gameObject);
			if (gameObject.networkView) Send(null, player.index, RPCMode.Others, "destroy", gameObject.networkView.viewID.id.ToString());
		}

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			DestroyOwned(playerID.index);
			Send(null, player.index, RPCMode.Others, "destroyplayer", playerID.index.ToString());
		}

		static void DestroyOwned(int index)
		{
			foreach (var v in Views().Where(v => v.networked && v.owner.index == index).ToList()) Object.Destroy(v.gameObject);
		}

		/// <summary>Drops the player's buffered calls and instantiations, so later joiners don't get them.</summary>
		public static void RemoveRPCs(NetworkPlayer playerID) { lock (sync) buffered.RemoveAll(b => b.owner == playerID.index); }

		// The fields of a message: tabs, newlines and backslashes escaped; call arguments typed.
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value); }

		internal static string Encode(object[] args)
		{
			return string.Join("\u001f", args.Select(a => a switch
			{
				string s => "s" + s,
				int i => "i" + i,
				float x => "f" + x.ToString("R", CultureInfo.InvariantCulture),
				bool b => "b" + b,
				Vector3 v => "v" + Encode(new object[] { v.x, v.y, v.z }).Replace('\u001f', ' '),
				Quaternion q => "q" + Encode(new object[] { q.x, q.y, q.z, q.w }).Replace('\u001f', ' '),
				NetworkViewID id => "d" + id.id,
				NetworkPlayer p => "p" + p.index + " " + p.ipAddress,
				_ => throw new ArgumentException("not a network argument: " + a)
			}));
		}

		static object[] Decode(string s)
		{
			if (s == string.Empty) return new object[0];
			return s.Split('\u001f').Select(a =>
			{
				string v = a.Substring(1);
				float[] n = a[0] == 'v' || a[0] == 'q' ? v.Split(' ').Select(x => float.Parse(x.Substring(1), CultureInfo.InvariantCulture)).ToArray() : null;
				switch (a[0])
				{
					case 's': return v;
					case 'i': return int.Parse(v);
					case 'f': return float.Parse(v, CultureInfo.InvariantCulture);
					case 'b': return bool.Parse(v);
					case 'v': return new Vector3(n[0], n[1], n[2]);
					case 'q': return new Quaternion(n[0], n[1], n[2], n[3]);
					case 'd': return new NetworkViewID { id = int.Parse(v) };
					default: var p = v.Split(' ', 2); return (object)new NetworkPlayer { index = int.Parse(p[0]), address = p[1] };
				}
			}).ToArray();
		}
	}

	public class HostData
	{
		public bool useNat, passwordProtected;
		public string gameType, gameName, comment;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
		internal string password;
		internal int pid, endpoint;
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
			return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length >= 10).Select(f => new HostData
			{
				gameType = f[0], gameName = f[1], comment = f[2], ip = new[] { f[3] }, port = int.Parse(f[4]), password = f[5],
				passwordProtected = f[5] != string.Empty, playerLimit = int.Parse(f[6]), connectedPlayers = int.Parse(f[7]),
				useNat = f[8] == "True", pid = int.Parse(f[9]), endpoint = f.Length > 10 ? int.Parse(f[10]) : 0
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
				h.playerLimit, h.connectedPlayers, h.useNat, h.pid, h.endpoint)));
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
			var hosts = Listed().Where(h => h.pid != Environment.ProcessId).ToList();
			hosts.Add(new HostData
			{
				gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { Network.address }, port = 38038,
				password = Network.incomingPassword ?? string.Empty, playerLimit = Network.maxConnections + 1,
				connectedPlayers = 1 + Network.connections.Length, useNat = Network.useNat, pid = Environment.ProcessId, endpoint = Network.port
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

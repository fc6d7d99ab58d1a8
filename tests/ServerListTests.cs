/*
 * Tests the server lists and services used to advertise and find games: the Steam-backed master
 * server and its favourites list, the Unity master server with NAT lookup from local HTTP URLs,
 * user authentication, and two menu pieces. Coroutines are either drained at once with run or
 * started on the game manager and polled with until, which advances engine frames and real time
 * together. serve returns a URL whose every response is a fixed text, and the NAT and discovery
 * tests point their config at it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using UnityEngine;
using Xunit;

public class ServerListTests : GameTest
{
	private GameManager gameManager;

	public ServerListTests()
	{
		this.gameManager = GameTest.ManagerWithWorld();
		// A ConnectionManager object exists for every test in this class; one test shuts its
		// singleton down at the end.
		new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
	}

	private static GameServerInfo info(string _name, int _port)
	{
		GameServerInfo info = new GameServerInfo();
		info.SetValue(GameInfoString.IP, "127.0.0.1");
		info.SetValue(GameInfoInt.Port, _port);
		info.SetValue(GameInfoString.GameName, _name);
		return info;
	}

	private static void run(IEnumerator _routine)
	{
		// Steps the enumerator to its end with no frames between steps, so anything it waits on
		// must already be done.
		while (_routine.MoveNext())
		{
		}
	}

	/// <summary>
	/// Answers every request to a local URL with the text, until the test ends.
	/// </summary>
	private static string serve(string _text)
	{
		// Binding port 0 makes the OS pick a free port; the probe is stopped so the HttpListener
		// can take the same number.
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// GetContext blocks, so the loop runs on a pool thread and the method returns at once.
		Task.Run(delegate
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = listener.GetContext();
				byte[] body = Encoding.UTF8.GetBytes(_text);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		});
		return "http://127.0.0.1:" + port + "/";
	}

	private static void until(Func<bool> _condition)
	{
		// At most 200 tries of one 0.02 s frame plus a 20 ms sleep, roughly four seconds of real
		// time; the condition is checked again after the loop, so a timeout fails as an assertion.
		for (int i = 0; i < 200 && !_condition(); i++)
		{
			Engine.Frame(0.02f);
			System.Threading.Thread.Sleep(20);
		}
		Assert.True(_condition());
	}

	[Fact]
	public void FavouritesAreSavedReadFromOlderDataReplacedAndUpdatedFromTheirServersRules()
	{
		SteamMasterServer host = new SteamMasterServer();
		host.SetLocalGameInfo(ServerListTests.info("Ruled", 31000));
		host.Connect(this.gameManager);
		// The host registers a game named Ruled on port 31000, and the favourites below take their
		// names from it.
		ServerListTests.run(host.RegisterGame(null));
		// Entries are written with ';' between them; the read asserted next shows this form is
		// still accepted.
		GamePrefs.Set(EnumGamePrefs.FavoriteServersList, ServerListTests.info("Old", 31000) + ";" + ServerListTests.info("Other", 31003) + ";");
		FavoriteServers favorites = new FavoriteServers();
		favorites.Connect(this.gameManager);
		List<GameServerInfo> list = favorites.GetGameServerList();
		// The entry on port 31000 comes back named after the registered host rather than as saved,
		// while the one on 31003 keeps its saved name.
		Assert.Equal(new string[] { "Other", "Ruled" }, list.Select((GameServerInfo _i) => _i.GetValue(GameInfoString.GameName)).OrderBy((string _n) => _n));
		ServerListTests.run(favorites.RegisterGame(ServerListTests.info("New", 31006)));
		// Port 31003 matches a saved entry, so this replaces it, and the later list holds Renamed,
		// not Other.
		favorites.AddGameServer(ServerListTests.info("Renamed", 31003));
		favorites.Disconnect();
		// Disconnect writes the list back, now with '`' after each entry.
		Assert.EndsWith("`", GamePrefs.GetString(EnumGamePrefs.FavoriteServersList));
		FavoriteServers again = new FavoriteServers();
		again.Connect(this.gameManager);
		Assert.Equal(new string[] { "New", "Renamed", "Ruled" }, again.GetGameServerList().Select((GameServerInfo _i) => _i.GetValue(GameInfoString.GameName)).OrderBy((string _n) => _n));
		// Adding a server on a port that no entry has throws.
		Assert.Throws<InvalidOperationException>(() => again.AddGameServer(ServerListTests.info("Unknown", 1)));
		((GameServer)ServicesGameServer.Instance.GameServer).Ip = SteamMasterServer.ToInt("127.100.100.100");
		GameServerInfo unresolved = ServerListTests.info("Unresolved", 31000);
		unresolved.SetValue(GameInfoString.IP, "no-such-host.invalid");
		GameServerInfo far = ServerListTests.info("Far", 31000);
		far.SetValue(GameInfoString.IP, "127.100.100.100");
		// The second Connect rereads the pref. The entry whose IP equals the game server's own
		// address is listed under the host's name, and the one whose host name can't resolve keeps
		// its own.
		GamePrefs.Set(EnumGamePrefs.FavoriteServersList, unresolved + "`" + far + "`");
		again.Connect(this.gameManager);
		Assert.Equal(new string[] { "Ruled", "Unresolved" }, again.GetGameServerList().Select((GameServerInfo _i) => _i.GetValue(GameInfoString.GameName)).OrderBy((string _n) => _n));
		host.Disconnect();
	}

	[Fact]
	public void TheServerStartRegistersWithSteamAndAClientsRefreshFindsIt()
	{
		// As a dedicated server, StartServer adds a GameServer to Registry.Servers holding the
		// game info text and the IP and port as key values.
		GamePrefs.Set(EnumGamePrefs.DedicatedServer, "true");
		GamePrefs.Set(EnumGamePrefs.ServerPort, "32000");
		GamePrefs.Set(EnumGamePrefs.GameName, "Listed");
		this.gameManager.StartServer();
		GameServer server = Registry.Servers.Last((GameServer _s) => _s.GamePort == 32000);
		Assert.Equal("Listed", new GameServerInfo(server.KeyValues["gameinfo"]).GetValue(GameInfoString.GameName));
		Assert.Equal("127.0.0.1", server.KeyValues["IP"]);
		Assert.Equal("32000", server.KeyValues["Port"]);
		GamePrefs.Set(EnumGamePrefs.DedicatedServer, "false");
		SteamMasterServer client = new SteamMasterServer();
		client.Connect(this.gameManager);
		Assert.Contains(client.GetGameServerList(), (GameServerInfo _i) => _i.GetValue(GameInfoString.GameName) == "Listed");
		this.gameManager.masterServer.Disconnect();
		// Disconnecting the game manager's master server removes that registered server.
		Assert.DoesNotContain(server, Registry.Servers);
		SteamMasterServer listen = new SteamMasterServer();
		listen.SetLocalGameInfo(ServerListTests.info("Listen", 32003));
		listen.Connect(this.gameManager);
		ServerListTests.run(listen.RegisterGame(null));
		// A listen server registers a lobby instead, whose data holds the game info and a GameName
		// key.
		Assert.Contains(Registry.Lobbies.Values, (Dictionary<string, string> _d) => _d.ContainsKey("gameinfo") && _d["GameName"] == "Listen");
		client.Connect(this.gameManager);
		Assert.Contains(client.GetGameServerList(), (GameServerInfo _i) => _i.GetValue(GameInfoString.GameName) == "Listen");
		listen.Disconnect();
		Assert.Empty(Registry.Lobbies);
		// With the server not public a lobby is still made, but a client's list leaves it out.
		GamePrefs.Set(EnumGamePrefs.ServerIsPublic, "false");
		listen.SetLocalGameInfo(ServerListTests.info("Private", 32006));
		listen.Connect(this.gameManager);
		ServerListTests.run(listen.RegisterGame(null));
		Assert.Single(Registry.Lobbies);
		client.Connect(this.gameManager);
		Assert.DoesNotContain(client.GetGameServerList(), (GameServerInfo _i) => _i.GetValue(GameInfoString.GameName) == "Private");
		listen.Disconnect();
		GameServerInfo again = ServerListTests.info("Again", 32009);
		listen.SetLocalGameInfo(again);
		listen.Connect(this.gameManager);
		IGameServer gameServer = ServicesGameServer.Instance.GameServer;
		// With the game server logged off, the first SetConnInfo runs to its end under 1 s frames,
		// and a second call yields at least once instead of finishing.
		gameServer.LogOff();
		IEnumerator first = listen.SetConnInfo();
		while (first.MoveNext())
		{
			Engine.Frame(1f);
		}
		IEnumerator second = listen.SetConnInfo();
		Assert.True(second.MoveNext());
		// Once logged on, draining the second call writes the game server's Steam ID into the same
		// GameServerInfo object that was given to SetLocalGameInfo.
		gameServer.LogOnAnonymous();
		ServerListTests.run(second);
		Assert.Equal(gameServer.GetSteamID().AsUInt64.ToString(), again.GetValue(GameInfoString.SteamID));
		listen.Disconnect();
		// ToInt and ToAddr round-trip a dotted address.
		Assert.Equal("10.1.2.3", SteamMasterServer.ToAddr(SteamMasterServer.ToInt("10.1.2.3")));
		SingletonMonoBehaviour<ConnectionManager>.Instance.Shutdown();
	}

	[Fact]
	public void TheNatFacilitatorAndTheMasterServerAreReadFromTheirLocalUrls()
	{
		// The served text is an address and port, which SetUpNAT splits into natFacilitatorIP and
		// natFacilitatorPort.
		MasterServerConfig.NatFacilitatorURL = ServerListTests.serve("127.0.0.1:50005");
		this.gameManager.StartCoroutine(SteamMasterServer.SetUpNAT());
		ServerListTests.until(() => Network.natFacilitatorPort == 50005);
		Assert.Equal("127.0.0.1", Network.natFacilitatorIP);
		// A reply that isn't in that form makes SetUpNAT print its failure message.
		MasterServerConfig.NatFacilitatorURL = ServerListTests.serve("nothing");
		this.gameManager.StartCoroutine(SteamMasterServer.SetUpNAT());
		ServerListTests.until(() => this.Printed.Contains("Could not retrieve NAT Server!"));
		MasterServerConfig.LanServerDiscoveryURL = ServerListTests.serve("127.0.0.1");
		UnityMasterServer master = new UnityMasterServer();
		GameServerInfo game = ServerListTests.info("Hosted", 33000);
		game.SetValue(GameInfoString.GameType, "test");
		master.SetLocalGameInfo(game);
		this.gameManager.StartCoroutine(master.RegisterGame(game));
		// The discovery URL's reply becomes MasterServer.ipAddress.
		ServerListTests.until(() => MasterServer.ipAddress == "127.0.0.1");
		// The list stays empty until a host list is requested for the game type and one frame
		// passes; each host's comment carries the game info text.
		Assert.Empty(master.GetGameServerList());
		MasterServer.RequestHostList("test");
		Assert.Equal("Hosted", new GameServerInfo(MasterServer.PollHostList().Single().comment).GetValue(GameInfoString.GameName));
		Engine.Frame(0.02f);
		Assert.Equal("Hosted", master.GetGameServerList().Single().GetValue(GameInfoString.GameName));
		master.Disconnect();
		// Disconnect takes the registration back out of the host list.
		Assert.Empty(MasterServer.PollHostList());
	}

	[Fact]
	public void TheLicenceIsRefusedAndOnlyAuthenticatedUsersJoin()
	{
		Authenticator authenticator = SingletonMonoBehaviour<Authenticator>.Instance;
		string result = null;
		// The callback runs before LoginUserOnStartup returns, so result is already set for the
		// assert right after.
		authenticator.LoginUserOnStartup(delegate(string _name, bool _ok, string _message)
		{
			result = _name + "|" + _ok + "|" + _message;
		});
		Assert.Equal("Player|False|Not logged in to steam or no steam license for this game found!", result);
		Assert.Equal("76561190000000001", GamePrefs.GetString(EnumGamePrefs.PlayerId));
		ServicesGameServer.Initialize(0u, 1, 2, 3, ServerMode.Authentication, "test");
		authenticator.OnStartAsServer(null);
		List<string> answers = new List<string>();
		// The first user has no entry in usersToIDs and is refused; the second is mapped from its
		// lowercase name to the matching ID and passes. Answers arrive in call order.
		authenticator.AuthenticateUser("Mallory", "76561190000000009", "dG9rZW4=", (string _user, bool _ok) => answers.Add(_user + _ok));
		authenticator.usersToIDs["ann"] = new SteamID(76561190000000005UL);
		authenticator.AuthenticateUser("Ann", "76561190000000005", "x", (string _user, bool _ok) => answers.Add(_user + _ok));
		Assert.Equal(new string[] { "MalloryFalse", "AnnTrue" }, answers);
		// Lookups ignore case, and a name with no ID returns the name lowercased.
		Assert.Equal("76561190000000005", authenticator.GetPlayerId("ANN"));
		Assert.Equal("ann", authenticator.GetPlayerNameInLowerCase("76561190000000005"));
		Assert.Equal("carol", authenticator.GetPlayerId("Carol"));
		Assert.Equal(16, authenticator.GenerateAntiCheatUserToken("Ann").Length);
		// Freeing drops the mapping, so the id lookup falls back to the lowercase name.
		authenticator.FreeUser("Ann");
		Assert.False(authenticator.IsAuthenticated("ann"));
		Assert.Equal("ann", authenticator.GetPlayerId("Ann"));
		authenticator.OnClientAllowed(new byte[] { 1 });
		// Anti-cheat turns on only after frames pass, so the check polls.
		ServerListTests.until(() => authenticator.IsAntiCheatEnabled());
	}

	[Fact]
	public void TheKeypadWindowOpensAndClosesAndTheGridLaysOutItsChildrenLineByLine()
	{
		new GameObject("NGUI").AddComponent<NGUIWindowManager>();
		KeypadWindow keypad = new KeypadWindow(this.gameManager);
		keypad.OpenKeypad();
		Assert.True(NGUIWindowManager.Instance.IsOpen(EnumNGUIWindow.Keypad));
		keypad.CloseKeypad();
		Assert.False(NGUIWindowManager.Instance.IsOpen(EnumNGUIWindow.Keypad));
		NGUIServerGrid grid = new GameObject("Grid").AddComponent<NGUIServerGrid>();
		UIDraggablePanel panel = grid.gameObject.AddComponent<UIDraggablePanel>();
		grid.maxPerLine = 2;
		grid.cellWidth = 100f;
		grid.cellHeight = 50f;
		Transform[] children = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			children[i] = new GameObject("Server " + i).transform;
			children[i].parent = grid.transform;
			children[i].localPosition = new Vector3(7f, 7f, 3f);
		}
		children[1].gameObject.SetActive(false);
		// Reposition moves nothing at once; two frames later the active children are laid out.
		grid.Reposition();
		Assert.Equal(new Vector3(7f, 7f, 3f), children[0].localPosition);
		Engine.Frame(0.02f);
		Engine.Frame(0.02f);
		Assert.Equal(new Vector3(0f, 0f, 3f), children[0].localPosition);
		// The inactive child keeps its position and takes no slot, so the third child sits at x
		// 100 and the fourth wraps to the next row at y -50 with two per line. The z of 3 is kept
		// throughout.
		Assert.Equal(new Vector3(7f, 7f, 3f), children[1].localPosition);
		Assert.Equal(new Vector3(100f, 0f, 3f), children[2].localPosition);
		Assert.Equal(new Vector3(0f, -50f, 3f), children[3].localPosition);
		Assert.Equal(2, panel.scrollbarUpdates);
	}
}

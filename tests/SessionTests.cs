/*
 * Tests the ConnectionManager's server and client handling by sending RPC and network event names
 * to its game object and reading the calls its NetworkView records in Sent. client logs a player
 * in as an authenticated user and ties the assigned client id to a new player entity. The server
 * tests start the server first, each on its own offset from the ServerPort pref, and shut it down
 * at the end. sent reads back the last call of a given RPC, so asserts see only the latest reply.
 */
using System.Collections;
using System.Linq;
using ManagedSteam.SteamTypes;
using UnityEngine;
using Xunit;

public class SessionTests : GameTest
{
	private GameManager gameManager;

	private ConnectionManager connectionManager;

	private NetworkView view;

	public SessionTests()
	{
		this.gameManager = GameTest.ManagerWithWorld();
		new GameObject("Windows").AddComponent<GUIWindowManager>();
		new GameObject("NGUI").AddComponent<NGUIWindowManager>();
		this.connectionManager = new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
		this.view = this.connectionManager.networkView;
		// A static flag, so each test resets it to run as a non-dedicated game.
		GameManager.IsDedicatedServer = false;
	}

	private void rpc(string _method, params object[] _args)
	{
		// The arguments go to the named message as one object array.
		this.connectionManager.gameObject.SendMessage(_method, _args);
	}

	private NetworkView.Call sent(string _method)
	{
		// Last throws if no call with that method was recorded.
		return this.view.Sent.Last((NetworkView.Call _c) => _c.Method == _method);
	}

	/// <summary>
	/// A logged-in client with its player entity; the player counts as authenticated by the game server.
	/// </summary>
	private EntityPlayer client(string _name, int _player, ulong _steamId)
	{
		// Mapping the lowercase name to the same Steam ID given at login is what lets
		// authentication succeed; the login's two version strings match.
		ManagedSteam.ServicesGameServer.Initialize(0u, 1, 2, 3, ServerMode.Authentication, "test");
		SingletonMonoBehaviour<Authenticator>.Instance.usersToIDs[_name.ToLower()] = new SteamID(_steamId);
		this.rpc("RPC_PlayerLogin", this.view.viewID, new NetworkPlayer(_player), _name, _steamId.ToString(), "token", "Alpha 9.2", "Alpha 9.2");
		// The client id is the first argument of the latest RPC_PlayerAllowed, so this read must
		// come right after the login.
		int clientId = (int)this.sent("RPC_PlayerAllowed").Args[0];
		EntityPlayer player = GameTest.Player(this.gameManager.World, _name, new Vector3(5f, 10f, 5f));
		this.connectionManager.RegisterClientEntity(clientId, player.entityId);
		return player;
	}

	[Fact]
	public void ALoginIsAllowedOnlyForTheRightVersionAndAnAuthenticatedUser()
	{
		this.connectionManager.StartServer(GamePrefs.GetInt(EnumGamePrefs.ServerPort) + 500, this.gameManager, this.gameManager.AddSingleTask);
		this.gameManager.gameServerInfo = new GameServerInfo();
		// The name holds ';' and '`', the characters the favourites list puts between entries, to
		// check that the game info text survives the RPC_PlayerAllowed reply.
		this.gameManager.gameServerInfo.SetValue(GameInfoString.GameName, "Test; `game`");
		this.client("Ann", 2, 76561190000000001UL);
		NetworkView.Call allowed = this.sent("RPC_PlayerAllowed");
		Assert.Equal(new NetworkPlayer(2), allowed.Target);
		Assert.Equal("Test; `game`", new GameServerInfo((string)allowed.Args[1]).GetValue(GameInfoString.GameName));
		Assert.Equal(1, this.connectionManager.GetClientCount());
		// This user has no ID mapping, so the login is denied.
		this.rpc("RPC_PlayerLogin", this.view.viewID, new NetworkPlayer(3), "Bob", "76561190000000002", "dG9rZW4=", "Alpha 9.2", "Alpha 9.2");
		Assert.Equal("Authentication of Bob failed", this.sent("RPC_PlayerDenied").Args[0]);
		// Same user but other version strings: the login is denied for the version, and the client
		// count stays at one.
		this.rpc("RPC_PlayerLogin", this.view.viewID, new NetworkPlayer(4), "Ann", "76561190000000001", "token", "Alpha 8", "Alpha 8");
		Assert.StartsWith("Version mismatch", (string)this.sent("RPC_PlayerDenied").Args[0]);
		Assert.Equal(1, this.connectionManager.GetClientCount());
		this.connectionManager.Shutdown();
	}

	[Fact]
	public void ServerCommandsRunOnlyWhenTheAdminListAllowsThem()
	{
		this.connectionManager.StartServer(GamePrefs.GetInt(EnumGamePrefs.ServerPort) + 503, this.gameManager, this.gameManager.AddSingleTask);
		this.client("Ann", 2, 76561190000000001UL);
		this.client("Bob", 3, 76561190000000002UL);
		// The last argument names the sending player. The first client may run say, which shows as
		// a server chat line and logs the command.
		this.rpc("RPC_ServerCommand", "Ann", "say hello", new NetworkMessageInfo(new NetworkPlayer(2)));
		Assert.Contains("Server: hello", this.gameManager.chatMessages);
		Assert.Contains("Player Ann ran the command 'say hello'", this.gameManager.m_GUIConsole.lines);
		// The second client is refused kick and gets the refusal over RPC_Console, and nobody is
		// removed; lp is allowed for it and counts both clients.
		this.rpc("RPC_ServerCommand", "Bob", "kick Ann", new NetworkMessageInfo(new NetworkPlayer(3)));
		Assert.Equal(new object[] { "You may not run the command 'kick Ann', Bob", false }, this.sent("RPC_Console").Args);
		Assert.Contains("Player Bob may not run the command 'kick Ann'", this.gameManager.m_GUIConsole.lines);
		Assert.Equal(2, this.connectionManager.GetClientCount());
		this.rpc("RPC_ServerCommand", "Bob", "lp", new NetworkMessageInfo(new NetworkPlayer(3)));
		Assert.Equal("Total of 2 in the game", this.sent("RPC_Console").Args[0]);
		this.connectionManager.Shutdown();
	}

	[Fact]
	public void FailedConnectsOpenThePasswordBoxRetryDirectlyOrShowTheError()
	{
		GameServerInfo info = new GameServerInfo();
		info.SetValue(GameInfoString.IP, "127.0.0.1");
		info.SetValue(GameInfoInt.Port, 26900);
		this.connectionManager.LastGameServerInfo = info;
		// An invalid password opens the password box on the connect window.
		this.rpc("OnFailedToConnect", NetworkConnectionError.InvalidPassword);
		Assert.True(NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ConnectToServer).GetComponent<NGuiWdwConnectToServer>().passwordShown);
		Network.ConnectAttempts.Clear();
		// Each NAT failure retries a direct connect to the same IP and port and clears UseNAT on
		// the info.
		this.rpc("OnFailedToConnect", NetworkConnectionError.NATPunchthroughFailed);
		this.rpc("OnFailedToConnect", NetworkConnectionError.NATTargetConnectionLost);
		Assert.Equal(new string[] { "127.0.0.1:26900", "127.0.0.1:26900" }, Network.ConnectAttempts);
		Assert.False(info.GetValue(GameInfoBool.UseNAT));
		this.rpc("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		ErrorWindow error = (ErrorWindow)((GUIWindowManager)Object.FindObjectOfType(typeof(GUIWindowManager))).GetWindow(ErrorWindow.windowID);
		Assert.True(error.isOpen);
		Assert.Equal("Could not connect to server: ConnectionFailed", error.Message);
	}

	[Fact]
	public void APlayerThatDisconnectsIsRemovedAndTheClientThatLosesTheServerCleansUp()
	{
		this.connectionManager.StartServer(GamePrefs.GetInt(EnumGamePrefs.ServerPort) + 506, this.gameManager, this.gameManager.AddSingleTask);
		EntityPlayer ann = this.client("Ann", 2, 76561190000000001UL);
		EntityPlayer bob = this.client("Bob", 3, 76561190000000002UL);
		this.connectionManager.SendToAllConnectedClientsExceptEntityId(1, ann.entityId, new NetPackage_SimpleRPC(1, SimpleRPCType.Revive));
		this.connectionManager.GetNetConnection(2, 1).Update();
		this.connectionManager.GetNetConnection(1, 1).Update();
		// Raw data goes out on frames, so this waits up to 100 frames of 0.02 s plus 20 ms each.
		for (int i = 0; i < 100 && !this.view.Sent.Any((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch1"); i++)
		{
			Engine.Frame(0.02f);
			System.Threading.Thread.Sleep(20);
		}
		// The package is sent with the first client's entity excluded, so only player 3 gets it.
		Assert.Equal(new NetworkPlayer[] { new NetworkPlayer(3) }, this.view.Sent.Where((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch1").Select((NetworkView.Call _c) => _c.Target).Distinct());
		// Disconnecting player 2 removes that client's entity, posts a leave message, closes its
		// connection and leaves one client.
		this.rpc("OnPlayerDisconnected", new NetworkPlayer(2));
		Assert.Null(this.gameManager.World.GetEntity(ann.entityId));
		Assert.Contains("Ann left the game", this.gameManager.chatMessages);
		Assert.Contains(new NetworkPlayer(2), Network.ClosedConnections);
		Assert.Equal(1, this.connectionManager.GetClientCount());
		this.connectionManager.Shutdown();
		// On the client side a lost connection unloads the world and loads the SceneIntroDedi
		// level.
		this.rpc("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
		Assert.Null(this.gameManager.World);
		Assert.Equal("SceneIntroDedi", Application.loadedLevelName);
	}

	[Fact]
	public void ThePlayerCountFollowsJoinsAndLeavesAndALeavingUserIsFreedByHisId()
	{
		int port = GamePrefs.GetInt(EnumGamePrefs.ServerPort) + 509;
		this.connectionManager.StartServer(port, this.gameManager, this.gameManager.AddSingleTask);
		SingletonMonoBehaviour<Authenticator>.Instance.OnStartAsServer(null);
		this.client("Ann", 2, 76561190000000001UL);
		GameServerInfo info = new GameServerInfo();
		info.SetValue(GameInfoInt.Port, port);
		this.gameManager.masterServer = new SteamMasterServer();
		this.gameManager.masterServer.SetLocalGameInfo(info);
		this.gameManager.masterServer.Connect(this.gameManager);
		IEnumerator register = this.gameManager.masterServer.RegisterGame(info);
		while (register.MoveNext())
		{
		}
		// The second player joins through AddClient and RequestToSpawnPlayer instead of the login
		// RPC.
		this.gameManager.RequestToSpawnPlayer(this.connectionManager.AddClient(this.view, new NetworkPlayer(3)), "Bob", "EntityPlayer", string.Empty, 1);
		ManagedSteam.GameServer server = (ManagedSteam.GameServer)ManagedSteam.ServicesGameServer.Instance.GameServer;
		// The registered game server's CurrentPlayers follows joins and leaves: two, then one.
		Assert.Equal("2", server.KeyValues["CurrentPlayers"]);
		this.rpc("OnPlayerDisconnected", new NetworkPlayer(2));
		Assert.Equal("1", server.KeyValues["CurrentPlayers"]);
		Assert.False(SingletonMonoBehaviour<Authenticator>.Instance.IsAuthenticated("Ann"));
		Engine.Frame(0.02f);
		// The freed user's unregister status is printed on the next frame.
		Assert.Contains("Status: Unregistered GUID: 76561190000000001", this.Printed);
		this.gameManager.masterServer.Disconnect();
		this.connectionManager.Shutdown();
	}

	[Fact]
	public void ForwardedRpcsChangeTheWorldAsTheirNamesSay()
	{
		World world = this.gameManager.World;
		EntityPlayer ann = GameTest.Player(world, "Ann", new Vector3(5.5f, 10f, 5.5f));
		this.rpc("RPC_AddVelocityToEntity", ann.entityId, new Vector3(0f, 2f, 0f));
		// On a fresh entity the added velocity becomes its motion.
		Assert.Equal(2f, ann.motion.y);
		this.rpc("RPC_AddScoreServer", ann.entityId, 2, 1, 0);
		Assert.Equal(7, ann.Score);
		this.rpc("RPC_SetWorldTime", 1, 5, 30);
		// Worked: 1 << 32 is 4294967296, plus 5 gives 4294967301; the third argument, 30, doesn't
		// show in worldTime.
		Assert.Equal((1UL << 32) + 5UL, world.worldTime);
		this.rpc("RPC_ShowInfoText", "hi", 3);
		Assert.Equal("hi", this.gameManager.infoText);
		new GameObject("Inventory").AddComponent<NGuiInvGridCrafting>().Init(ann);
		// Four corn are dropped as one item entity; collecting it removes the entity and puts 4 in
		// the first bag slot.
		this.rpc("RPC_DropEntityItemServer", ItemBase.GetItem("corn").rawData, 4, new Vector3(5f, 11f, 5f), Vector3.zero, Vector3.zero, 30f, ann.entityId);
		EntityItem item = world.GetEntities().OfType<EntityItem>().Single();
		this.rpc("RPC_CollectEntityServer", item.entityId, ann.entityId);
		Assert.Null(world.GetEntity(item.entityId));
		Assert.Equal(4, ann.bag[0].count);
		world.SetBlockRPC(new Vector3i(8, 10, 8), new BlockValue(8));
		LootContainerTileEntity chest = (LootContainerTileEntity)world.GetTileEntity(new Vector3i(8, 10, 8));
		chest.items[0] = new InventoryField(ItemBase.GetItem("corn"), 3);
		// Dropping the chest's content empties slot 0 and spawns one item entity of 3; the earlier
		// item is already collected, so Single finds the new one.
		this.rpc("RPC_DropContentOfLootContainer", 8, 10, 8, ann.entityId);
		Assert.True(chest.items[0].IsEmpty());
		Assert.Equal(3, world.GetEntities().OfType<EntityItem>().Single().itemStack.count);
		this.rpc("RPC_TELockServer", 8, 10, 8, chest.entityId, ann.entityId);
		Assert.Equal(ann.entityId, this.gameManager.GetTileEntityLockHolder(new Vector3i(8, 10, 8)));
		this.rpc("RPC_TEUnlockServer", 8, 10, 8, chest.entityId);
		// -1 means no holder after unlock.
		Assert.Equal(-1, this.gameManager.GetTileEntityLockHolder(new Vector3i(8, 10, 8)));
		// Starting a server makes the explosion broadcast RPC_ExplosionClient to Others.
		Network.InitializeServer(4, 26900, false);
		// Centred on block (5, 9, 5), it clears that cell and (5, 8, 5), leaves (5, 7, 5) as type
		// 1 and kills the player standing above.
		this.rpc("RPC_ExplosionServer", 0, new Vector3(5.5f, 9.5f, 5.5f), new Vector3(5f, 9f, 5f), Quaternion.identity, new byte[] { 1, 200 }, ann.entityId, 0f, true);
		Assert.Equal(0, world.GetBlock(5, 9, 5).type);
		Assert.Equal(0, world.GetBlock(5, 8, 5).type);
		Assert.Equal(1, world.GetBlock(5, 7, 5).type);
		Assert.True(ann.IsDead());
		NetworkView.Call explosion = this.sent("RPC_ExplosionClient");
		Assert.Equal(RPCMode.Others, explosion.Mode);
		Assert.Equal(true, explosion.Args[3]);
		// Replaying the client RPC with argument 7 swapped for type 2's raw data sets the block at
		// the coordinates in arguments 4 to 6 to type 2.
		this.rpc("RPC_ExplosionClient", explosion.Args.Select((object _a, int _i) => (_i == 7) ? new BlockValue(2).rawData : _a).ToArray());
		Assert.Equal(2, world.GetBlock((int)explosion.Args[4], (int)explosion.Args[5], (int)explosion.Args[6]).type);
		Network.Disconnect();
		this.rpc("RPC_RemoveEntityServer", ann.entityId, (byte)EnumRemoveEntityReason.Unloaded);
		Assert.Null(world.GetEntity(ann.entityId));
	}

	[Fact]
	public void VoiceDataGoesToTheSpeakerOfTheEntityWhenVoiceChatIsOn()
	{
		EntityView bob = EntityFactory.CreateEntity(new EntityCreationData { entityClass = "EntityPlayer", id = 77, entityName = "Bob" });
		this.gameManager.World.SpawnEntityInWorld(bob, true);
		// Voice bytes for entity 77 reach the USpeaker on its USpeak child.
		this.rpc("RPC_USpeak_vc", 77, new byte[] { 9 });
		USpeaker speaker = bob.transform.Find("USpeak").GetComponent<USpeaker>();
		Assert.Equal(9, speaker.received.Single()[0]);
		GamePrefs.Set(EnumGamePrefs.OptionsVoiceChatEnabled, "false");
		// With voice chat off, later data is dropped, leaving one received entry.
		this.rpc("RPC_USpeak_vc", 77, new byte[] { 8 });
		Assert.Single(speaker.received);
	}
}

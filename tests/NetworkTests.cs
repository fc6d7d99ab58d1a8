/*
 * Tests the packages and channels between server and clients: a package written and read back must
 * use exactly its own bytes and change the world when processed, a chunk is taken once and only
 * for a cluster the world has, an allowed client sends its enter and spawn requests, and channels
 * carry framed packages either as engine RPCs recorded by NetworkView or over loopback TCP. Each
 * test gets a fresh game manager with a ChunkManager and a ConnectionManager and runs as a
 * dedicated server unless it turns that off; waits step engine frames until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	private GameManager gameManager;

	private ConnectionManager connectionManager;

	public NetworkTests()
	{
		this.gameManager = GameTest.ManagerWithWorld();
		this.gameManager.m_ChunkManager = new ChunkManager();
		this.connectionManager = new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
		GameManager.IsDedicatedServer = true;
	}

	/// <summary>
	/// The type byte Write puts first is read here to make the package, and the assert checks that
	/// Read used up every written byte.
	/// </summary>
	private static Package roundTrip(Package _package)
	{
		MemoryStream stream = new MemoryStream();
		_package.Write(new BinaryWriter(stream));
		stream.Position = 0;
		BinaryReader reader = new BinaryReader(stream);
		Package read = Package.Create((PackageType)reader.ReadByte());
		read.Read(reader);
		Assert.Equal(stream.Length, stream.Position);
		return read;
	}

	/// <summary>
	/// The bytes of an engine channel's raw data: each package as its length and its bytes.
	/// </summary>
	private static byte[] frames(params Package[] _packages)
	{
		// The 4-byte length comes from BitConverter and counts only the package's own bytes, not
		// the prefix.
		MemoryStream stream = new MemoryStream();
		foreach (Package package in _packages)
		{
			MemoryStream body = new MemoryStream();
			package.Write(new BinaryWriter(body));
			stream.Write(BitConverter.GetBytes((int)body.Length), 0, 4);
			body.WriteTo(stream);
		}
		return stream.ToArray();
	}

	/// <summary>
	/// Records, in order and as text, the enter and spawn requests a processed package makes;
	/// SimpleRPC is ignored.
	/// </summary>
	private class Requests : INetConnectionCallbacks
	{
		public List<string> calls = new List<string>();

		public void RequestToEnterGame(int _clientId, string _name)
		{
			this.calls.Add("enter " + _clientId + " " + _name);
		}

		public void RequestToSpawnPlayer(int _clientId, string _name, string _className, string _skinTexture, int _chunkViewDim)
		{
			this.calls.Add("spawn " + _clientId + " " + _name + " " + _className);
		}

		public void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bExeLocal, bool _bOnlyLocal)
		{
		}
	}

	private static void until(Func<bool> _condition)
	{
		// Up to 250 rounds of one 0.02 s engine frame and a 20 ms sleep, at least 5 s of wall
		// time, after which the final assert fails the test on a timeout.
		for (int i = 0; i < 250 && !_condition(); i++)
		{
			Engine.Frame(0.02f);
			System.Threading.Thread.Sleep(20);
		}
		Assert.True(_condition());
	}

	private static List<Package> receive(PackageQueue _queue, int _count)
	{
		// Keeps what each poll of GetPackages returns until at least _count packages have come, so
		// the list can hold more.
		List<Package> received = new List<Package>();
		NetworkTests.until(delegate
		{
			received.AddRange(_queue.GetPackages());
			return received.Count >= _count;
		});
		return received;
	}

	private static int freePorts()
	{
		// Each process starts from its own base, e.g. process id 12345 gives 41000 + 345 = 41345,
		// and steps by 3; a base is returned when base+1 and base+2, the ports the TCP test
		// connects to, can both be bound on loopback.
		for (int port = 41000 + Environment.ProcessId % 2000; ; port += 3)
		{
			try
			{
				foreach (int p in new int[] { port + 1, port + 2 })
				{
					TcpListener probe = new TcpListener(IPAddress.Loopback, p);
					probe.Start();
					probe.Stop();
				}
				return port;
			}
			catch (SocketException)
			{
			}
		}
	}

	[Fact]
	public void PackagesReadBackWhatTheyWroteAndApplyThemselvesToTheWorld()
	{
		World world = this.gameManager.World;
		EntityCreationData ecd = new EntityCreationData { entityClass = "EntityPlayer", id = 40, pos = new Vector3(3f, 10f, 4f), entityName = "Ann" };
		NetworkTests.roundTrip(new NetPackage_EntitySpawn(ecd)).Process(world, this.gameManager);
		EntityPlayer ann = (EntityPlayer)world.GetEntity(40);
		Assert.Equal("Ann", ann.EntityName);
		Assert.Contains(ann, world.playerEntities.list);
		EntityView moved = new GameObject("probe").AddComponent<EntityView>();
		moved.position = new Vector3(9f, 12f, 6f);
		moved.entityId = 40;
		NetworkTests.roundTrip(new NetPackage_EntityPosAndRot(moved)).Process(world, this.gameManager);
		// Positions travel in units of 1/32: (9,12,6) times 32 is (288,384,192).
		Assert.Equal(new Vector3i(288, 384, 192), ann.netPos);
		// Three frames bring the entity to its network position.
		Engine.Frame(0.02f);
		Engine.Frame(0.02f);
		Engine.Frame(0.02f);
		Assert.Equal(new Vector3(9f, 12f, 6f), ann.position);
		// Relative moves use the same units: (32,-16,0)/32 adds (1,-0.5,0) to (9,12,6), giving
		// (10,11.5,6), and a rotation of 64 is 64 × 360/256 = 90 degrees.
		NetworkTests.roundTrip(new NetPackage_EntityRelPosAndRot(40, new Vector3i(32, -16, 0), new Vector3i(64, 0, 0), true)).Process(world, this.gameManager);
		Engine.Frame(0.02f);
		Engine.Frame(0.02f);
		Engine.Frame(0.02f);
		Assert.Equal(new Vector3(10f, 11.5f, 6f), ann.position);
		Assert.Equal(new Vector3(90f, 0f, 0f), ann.rotation);
		moved.position = new Vector3(1f, 20f, 1f);
		// A teleport takes effect when processed, with no frames.
		NetworkTests.roundTrip(new NetPackage_EntityTeleport(moved)).Process(world, this.gameManager);
		Assert.Equal(new Vector3(1f, 20f, 1f), ann.position);
		ann.Health = 0;
		ann.SetDead();
		ann.Health = 70;
		ann.Score = 12;
		ann.inventory.SetFlashlight(true);
		// The stats are captured after death with score 12 and health 70; processing them brings
		// the score back and revives the entity.
		Package stats = NetworkTests.roundTrip(new NetPackage_PlayerStats(ann));
		ann.Score = 0;
		stats.Process(world, this.gameManager);
		Assert.Equal(12, ann.Score);
		Assert.False(ann.IsDead());
		NetworkTests.roundTrip(new NetPackage_SimpleRPC(40, SimpleRPCType.Die)).Process(world, this.gameManager);
		Assert.True(ann.IsDead());
		NetworkTests.roundTrip(new NetPackage_EntityRemove(40, EnumRemoveEntityReason.Unloaded)).Process(world, this.gameManager);
		Assert.Null(world.GetEntity(40));
		// The same stats processed after the entity is gone are discarded with a log line.
		stats.Process(world, this.gameManager);
		Assert.Contains("Discarding NetPackage_PlayerStats for entity Id=40", this.Printed);
	}

	[Fact]
	public void ChunksArriveInTheirClusterOnceAndNotInAMissingOne()
	{
		World client = new World(null, 1);
		Chunk chunk = this.gameManager.World.ChunkCache.GetChunkSync(0, 0);
		NetworkTests.roundTrip(new NetPackage_Chunk(chunk)).Process(client, this.gameManager);
		Chunk arrived = client.ChunkCache.GetChunkSync(0, 0);
		Assert.True(arrived.IsFromNetwork);
		Assert.Equal(1, arrived.GetBlock(3, 9, 3).type);
		NetworkTests.roundTrip(new NetPackage_Chunk(chunk)).Process(client, this.gameManager);
		Assert.Contains("NetPackage_Chunk: chunk already loaded", this.Printed);
		// After a refused chunk the pool's next allocation is checked to be marked as from the
		// network.
		Assert.True(ChunkMemoryPools.PoolChunks.AllocSync(true).IsFromNetwork);
		// Cluster index 1 does not exist in the client world, so this copy is refused.
		chunk.ClrIdx = 1;
		NetworkTests.roundTrip(new NetPackage_Chunk(chunk)).Process(client, this.gameManager);
		Assert.Contains("NetPackage_Chunk: not existing idx=1", this.Printed);
		Assert.True(ChunkMemoryPools.PoolChunks.AllocSync(true).IsFromNetwork);
	}

	[Fact]
	public void AnAllowedClientAsksToEnterAndToSpawnAndFillsItsOwnWorldWithWhatTheServerSends()
	{
		// Turns this test into a client that is neither server nor dedicated, named Player.
		Network.Disconnect();
		GameManager.IsDedicatedServer = false;
		GamePrefs.Set(EnumGamePrefs.PlayerName, "Player");
		Chunk chunk = this.gameManager.World.ChunkCache.GetChunkSync(0, 0);
		// Being allowed as client 5 empties the local chunk cache and sends requests on channel 1
		// as RPC_RawData_Ch1 calls, whose second argument holds the framed bytes.
		this.connectionManager.RPC_PlayerAllowed(5, new GameServerInfo().ToString(), new byte[] { 1 });
		NetworkView view = this.connectionManager.networkView;
		NetworkTests.until(() => view.Sent.Count((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch1") > 0);
		World world = this.gameManager.World;
		Assert.Equal(0, world.ChunkCache.Count);
		Requests requests = new Requests();
		BinaryReader reader = new BinaryReader(new MemoryStream(view.Sent.Where((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch1").SelectMany((NetworkView.Call _c) => (byte[])_c.Args[1]).ToArray()));
		while (reader.BaseStream.Position < reader.BaseStream.Length)
		{
			// Skips each frame's length prefix; the type byte follows it.
			reader.ReadInt32();
			Package package = Package.Create((PackageType)reader.ReadByte());
			package.Read(reader);
			package.Process(null, requests);
		}
		Assert.Equal(new string[] { "enter 5 Player", "spawn 5 Player EntityPlayer" }, requests.calls);
		// The chunk comes on channel 2 and the spawn of entity 90 on channel 1; the wait ends once
		// the chunk has meshes and the entity exists, and entity 90 is then the local player.
		this.connectionManager.RPC_RawData_Ch2(5, NetworkTests.frames(new NetPackage_Chunk(chunk)), new NetworkMessageInfo());
		this.connectionManager.RPC_RawData_Ch1(5, NetworkTests.frames(new NetPackage_EntitySpawn(new EntityCreationData { entityClass = "EntityPlayer", id = 90, entityName = "Player" })), new NetworkMessageInfo());
		NetworkTests.until(() => world.ChunkCache.Count == 1 && world.ChunkCache.GetChunkSync(0, 0).meshes != null && world.GetEntity(90) != null);
		Assert.Equal(90, world.GetLocalPlayerId());
		this.connectionManager.Shutdown();
	}

	[Fact]
	public void EngineChannelsSendTheirBytesAsRawDataRpcsAndReadThemBackAsPackages()
	{
		this.connectionManager.StartServer(NetworkTests.freePorts(), this.gameManager, new BasePackageQueue.AddSingleTaskHandler(this.gameManager.AddSingleTask));
		NetworkView view = this.connectionManager.networkView;
		// AddClient ties the new client id to player 7, so channel 1 sends for it go to that
		// player with the id as first argument.
		int clientId = this.connectionManager.AddClient(view, new NetworkPlayer(7));
		this.connectionManager.GetNetConnection(clientId, 1).Send(new NetPackage_SimpleRPC(3, SimpleRPCType.Revive));
		NetworkTests.until(() => view.Sent.Any((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch1"));
		NetworkView.Call call = view.Sent.First((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch1");
		Assert.Equal(new NetworkPlayer(7), call.Target);
		Assert.Equal(clientId, call.Args[0]);
		PackageQueue queue = this.connectionManager.GetNetConnection(clientId, 2);
		// Bytes claiming this client but sent by player 8 are dropped, while the same kind of data
		// from player 7 is taken, so the one package received is entity 3's, not 4's.
		this.connectionManager.RPC_RawData_Ch2(clientId, NetworkTests.frames(new NetPackage_SimpleRPC(4, SimpleRPCType.Revive)), new NetworkMessageInfo(new NetworkPlayer(8)));
		this.connectionManager.RPC_RawData_Ch2(clientId, (byte[])call.Args[1], new NetworkMessageInfo(new NetworkPlayer(7)));
		List<Package> received = NetworkTests.receive(queue, 1);
		Assert.Equal(3, ((NetPackage_SimpleRPC)received[0]).entityId);
		// The client side of channel 2 sends to the server rather than to one player.
		ClientPackageQueue client = new ClientPackageQueue(view, clientId, 2, new BasePackageQueue.AddSingleTaskHandler(this.gameManager.AddSingleTask));
		Assert.True(client.IsConnected());
		client.Send(new NetPackage_RequestToEnterGame(clientId, "Ann"));
		NetworkTests.until(() => view.Sent.Any((NetworkView.Call _c) => _c.Method == "RPC_RawData_Ch2" && _c.Mode == RPCMode.Server));
		// A closed queue that still gets data is gone from the server's channel 2 list after the
		// next frame.
		queue.Close();
		queue.Read(new byte[] { 1, 2, 3 });
		Engine.Frame(0.02f);
		Assert.DoesNotContain(queue, this.connectionManager.NetworkServer.clientConnections2);
		client.Close();
		this.connectionManager.Shutdown();
	}

	[Fact]
	public void TcpChannelsTakeKnownClientsBothWaysAndCloseUnknownOnes()
	{
		int port = NetworkTests.freePorts();
		this.connectionManager.StartServer(port, this.gameManager, new BasePackageQueue.AddSingleTaskHandler(this.gameManager.AddSingleTask));
		int clientId = this.connectionManager.AddClient(this.connectionManager.networkView, new NetworkPlayer(3));
		// The TCP channels listen on the base port plus the channel number.
		TcpClientPackageQueue channel1 = new TcpClientPackageQueue("127.0.0.1", port + 1, clientId, 1);
		TcpClientPackageQueue channel2 = new TcpClientPackageQueue("127.0.0.1", port + 2, clientId, 2);
		NetworkTests.until(() => channel1.IsConnected() && channel2.IsConnected());
		// Waits until the server's channel 2 for this client is the TCP queue.
		NetworkTests.until(() => this.connectionManager.GetNetConnection(clientId, 2) is TcpPackageQueue);
		// One spawn request brings a chunk on channel 2 and the new entity's spawn on channel 1.
		channel1.Send(new NetPackage_RequestToSpawnPlayer(clientId, "Ann", "EntityPlayer", "skin", 1));
		channel1.Update();
		List<Package> chunks = NetworkTests.receive(channel2, 1);
		Assert.IsType<NetPackage_Chunk>(chunks[0]);
		int entityId = this.connectionManager.GetEntityIdForClientId(clientId);
		Assert.Equal("Ann", ((Entity)this.gameManager.World.GetEntity(entityId)).EntityName);
		List<Package> spawns = NetworkTests.receive(channel1, 1);
		Assert.IsType<NetPackage_EntitySpawn>(spawns[0]);
		// A connection that writes only two bytes and closes is dropped with id -1; one naming the
		// unknown id 99 is dropped too.
		TcpClient early = new TcpClient("127.0.0.1", port + 2);
		early.GetStream().Write(new byte[] { 1, 2 }, 0, 2);
		early.Close();
		NetworkTests.until(() => this.Printed.Contains("Closing connection with unknown client id: -1"));
		TcpClientPackageQueue stranger = new TcpClientPackageQueue("127.0.0.1", port + 1, 99, 1);
		stranger.IsConnected();
		NetworkTests.until(() => this.Printed.Contains("Closing connection with unknown client id: 99"));
		channel1.Close();
		channel2.Close();
		stranger.Close();
		this.connectionManager.Shutdown();
	}
}

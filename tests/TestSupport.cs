using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new, empty scene for each test, and what the game printed while it ran.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly StringWriter output = new StringWriter();

	private readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		Engine.Reset();
		GamePrefs.FilePath = Path.Combine(Path.GetTempPath(), "gameprefs-" + Guid.NewGuid().ToString("N") + ".txt");
		GamePrefs.Load();
		Console.SetOut(this.output);
	}

	protected string Printed
	{
		get { return this.output.ToString(); }
	}

	/// <summary>
	/// Loads the block definitions that the game ships.
	/// </summary>
	protected static void LoadShippedBlocks()
	{
		Block.LoadDefinitions(Path.Combine(AppContext.BaseDirectory, "Data", "blocks.xml"));
	}

	/// <summary>
	/// A world of one flat chunk at chunk position 0, 0: stone up to y = 9.
	/// </summary>
	protected static World FlatWorld()
	{
		return GameTest.FlatWorld(null);
	}

	protected static World FlatWorld(GameManager _gameManager)
	{
		World world = new World(_gameManager, 1);
		Chunk chunk = new Chunk(0, 0);
		for (int xz = 0; xz < 256; xz++)
		{
			for (int y = 0; y < 10; y++)
			{
				chunk.SetBlockRaw(xz, y, new BlockValue(1));
			}
		}
		world.ChunkCache.AddChunkSync(chunk);
		return world;
	}

	/// <summary>
	/// A game manager in the scene with a flat world and the shipped blocks.
	/// </summary>
	protected static GameManager ManagerWithWorld()
	{
		GameTest.LoadShippedBlocks();
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		gameManager.World = GameTest.FlatWorld(gameManager);
		return gameManager;
	}

	/// <summary>
	/// A player entity in the world at a position.
	/// </summary>
	protected static EntityPlayer Player(World _world, string _name, Vector3 _pos)
	{
		EntityPlayer player = new GameObject(_name).AddComponent<EntityPlayer>();
		player.entityId = EntityFactory.nextEntityID++;
		player.EntityName = _name;
		player.position = _pos;
		_world.SpawnEntityInWorld(player, true);
		return player;
	}

	public void Dispose()
	{
		Console.SetOut(this.console);
		File.Delete(GamePrefs.FilePath);
	}
}

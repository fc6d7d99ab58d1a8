/*
 * Checks the block callbacks fired when blocks are set in a world, a chunk's serialization round
 * trip, and the save and load cycle of the GamePrefs file. RecordingBlock takes the place of
 * Block.list[13] and logs each callback in order, so the test can compare the exact sequence of
 * added, changed, removed and neighbour calls.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class WorldTests : GameTest
{
	private class RecordingBlock : Block
	{
		public List<string> calls = new List<string>();

		public override void OnBlockAdded(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
		{
			this.calls.Add("added " + _blockPos);
		}

		public override void OnBlockRemoved(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
		{
			this.calls.Add("removed " + _blockPos);
		}

		public override void OnBlockChanged(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _oldBlockValue, BlockValue _newBlockValue)
		{
			this.calls.Add("changed " + _blockPos + " meta " + _oldBlockValue.meta + "->" + _newBlockValue.meta);
		}

		public override void OnNeighborChanged(World2 _world, int _clrIdx, Vector3i _myBlockPos, BlockValue _myBlockValue, Vector3i _blockPosThatChanged, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue)
		{
			this.calls.Add("neighbour of " + _myBlockPos + " at " + _blockPosThatChanged);
		}
	}

	[Fact]
	public void SettingABlockCallsTheOldTheNewAndTheNeighbourBlocks()
	{
		GameTest.LoadShippedBlocks();
		// The shipped type 13 block's material is copied into the recorder before the recorder
		// takes its slot in Block.list.
		RecordingBlock recording = new RecordingBlock { blockMaterial = Block.list[13].blockMaterial };
		Block.list[13] = recording;
		World world = GameTest.FlatWorld();
		world.SetBlockRPC(new Vector3i(5, 10, 5), new BlockValue(13));
		world.SetBlockRPC(new Vector3i(5, 11, 5), new BlockValue(13));
		BlockValue changed = world.GetBlock(5, 11, 5);
		changed.meta = 4;
		world.SetBlockRPC(new Vector3i(5, 11, 5), changed);
		world.SetBlockRPC(new Vector3i(5, 10, 5), BlockValue.Air);
		// Placing the block at y 11 calls the block below as a neighbour. The meta change calls
		// changed, then that neighbour again. Removing y 10 calls removed, then the block above as
		// a neighbour. Only type 13 logs anything, so the stone calls nothing here.
		Assert.Equal(new string[]
		{
			"added 5, 10, 5",
			"added 5, 11, 5",
			"neighbour of 5, 10, 5 at 5, 11, 5",
			"changed 5, 11, 5 meta 0->4",
			"neighbour of 5, 10, 5 at 5, 11, 5",
			"removed 5, 10, 5",
			"neighbour of 5, 11, 5 at 5, 10, 5"
		}, recording.calls);
		Assert.Equal(4, world.GetBlock(5, 11, 5).meta);
		// After the removal, the column (5, 5) still reports height 11 from the block left above
		// the gap.
		Assert.Equal(11, world.ChunkCache.GetChunkSync(0, 0).GetHeight(5, 5));
		// A read above the world's height or in a chunk that is not loaded (x 40 falls in chunk 2)
		// gives type 0 rather than failing.
		Assert.Equal(0, world.GetBlock(5, 300, 5).type);
		Assert.Equal(0, world.GetBlock(40, 5, 5).type);
	}

	[Fact]
	public void ChunkWrittenAndReadBackKeepsBlocksHeightsAndTileEntities()
	{
		Chunk chunk = new Chunk(-3, 7);
		BlockValue block = new BlockValue(8);
		block.meta = 3;
		block.rotation = 2;
		block.ischild = true;
		block.parentoffset = BlockFace.West;
		// The index 4 + 6 × 16 means local x 4 and z 6, which matches the reads at (4, 20, 6).
		chunk.SetBlockRaw(4 + 6 * 16, 20, block);
		chunk.SetDensity(4 + 6 * 16, 19, -12);
		chunk.AddTileEntity(new LootContainerTileEntity(chunk) { localChunkPos = new Vector3i(4, 20, 6) });
		MemoryStream stream = new MemoryStream();
		chunk.write(new BinaryWriter(stream));
		stream.Position = 0;
		Chunk read = new Chunk();
		read.read(new BinaryReader(stream), 0);
		Assert.Equal(chunk.Key, read.Key);
		Assert.True(block.Equals(read.GetBlock(4, 20, 6)));
		Assert.Equal(-12, read.GetDensity(4, 19, 6));
		Assert.Equal(20, read.GetHeight(4, 6));
		Assert.IsType<LootContainerTileEntity>(read.GetTileEntity(new Vector3i(4, 20, 6)));
		// Chunk (-3, 7) starts at world x -48 and z 112, so local (4, 20, 6) becomes (-44, 20,
		// 118).
		Assert.Equal(new Vector3i(-44, 20, 118), read.GetTileEntity(new Vector3i(4, 20, 6)).ToWorldPos());
	}

	[Fact]
	public void GamePrefsSavedAreReadBackAndLoadStartsFromDefaults()
	{
		// 27000 is saved, then 1 is set only in memory, so reading 27000 back shows Load reads the
		// file. Once the file is deleted, Load gives the default 26900.
		GamePrefs.Set(EnumGamePrefs.ServerPort, "27000");
		GamePrefs.Instance.Save();
		GamePrefs.Set(EnumGamePrefs.ServerPort, "1");
		GamePrefs.Load();
		Assert.Equal(27000, GamePrefs.GetInt(EnumGamePrefs.ServerPort));
		File.Delete(GamePrefs.FilePath);
		GamePrefs.Load();
		Assert.Equal(26900, GamePrefs.GetInt(EnumGamePrefs.ServerPort));
	}
}

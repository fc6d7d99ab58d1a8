/*
 * Generates seeded worlds from the shipped blocks and checks terrain, roads, rivers, lots,
 * decoration and sub-biomes against the biome cells from BiomeGrid. generate makes a world with a
 * new game manager and fills chunks out to a radius. count tallies one block type across all
 * chunks. bytes and spawnChunk serialize a chunk so two generations can be compared byte for byte.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldGenTests : GameTest
{
	private static World generate(int _seed, int _radius)
	{
		GameTest.LoadShippedBlocks();
		World world = new World(new GameObject("GameManager").AddComponent<GameManager>(), _seed);
		world.GenerateChunks(_radius);
		return world;
	}

	/// <summary>
	/// Only y from 40 to 99 is scanned, so matching blocks outside that band are not counted.
	/// </summary>
	private static int count(World _world, string _blockName)
	{
		int type = Block.GetBlockByName(_blockName).blockID;
		int found = 0;
		foreach (Chunk chunk in _world.ChunkCache.GetChunks())
		{
			for (int x = 0; x < 16; x++)
			{
				for (int z = 0; z < 16; z++)
				{
					for (int y = 40; y < 100; y++)
					{
						found += (chunk.GetBlock(x, y, z).type == type) ? 1 : 0;
					}
				}
			}
		}
		return found;
	}

	private static byte[] bytes(World _world, int _chunkX, int _chunkZ)
	{
		MemoryStream stream = new MemoryStream();
		_world.ChunkCache.GetChunkSync(_chunkX, _chunkZ).write(new BinaryWriter(stream));
		return stream.ToArray();
	}

	private static byte[] spawnChunk(World _world)
	{
		// The first 8 bytes of the serialized spawn chunk are dropped before comparison.
		return WorldGenTests.bytes(_world, World.toChunkXZ(_world.SpawnPosition.x), World.toChunkXZ(_world.SpawnPosition.z)).Skip(8).ToArray();
	}

	[Fact]
	public void TheSpawnAreaHasTerrainARoadAFlatLotACarvedRiverAndDecorationAndItsSeedDecides()
	{
		World world = WorldGenTests.generate(12345, 4);
		// Radius 4 gives a 9 × 9 square of chunks, which is 81.
		Assert.Equal(81, world.ChunkCache.Count);
		BiomeCell cell = BiomeGrid.Instance.GetBiomeCellByWorldPos(128, 128);
		Assert.True(WorldGenTests.count(world, "asphalt") + WorldGenTests.count(world, "gravel") > 20);
		Assert.True(WorldGenTests.count(world, "water") > 20);
		Assert.True(WorldGenTests.count(world, "tallGrass") + WorldGenTests.count(world, "flower") + WorldGenTests.count(world, "boulder") + WorldGenTests.count(world, "tree") > 20);
		int tree = Block.GetBlockByName("tree").blockID;
		// The index walks all 65536 cells of each chunk: the low 4 bits are x, the next 4 are z
		// and the high 8 are y. The stability of every tree block found is collected.
		byte[] treeStability = world.ChunkCache.GetChunks().SelectMany((Chunk _c) => Enumerable.Range(0, 65536).Where((int _i) => _c.GetBlock(_i & 15, _i >> 8, (_i >> 4) & 15).type == tree).Select((int _i) => _c.GetStability(_i & 15, _i >> 8, (_i >> 4) & 15))).ToArray();
		Assert.NotEmpty(treeStability);
		Assert.All(treeStability, (byte _s) => Assert.Equal(15, _s));
		BiomeCell.Lot lot = cell.Lots[0];
		Assert.True(lot.Height > 0f);
		// Samples four columns along x, starting two blocks west of the lot center. Each column's
		// chunk comes from shifting by 4 and its local position from masking with 15. A single
		// distinct height means the lot is flat.
		int[] lotHeights = Enumerable.Range(0, 4).Select((int _i) => (int)world.ChunkCache.GetChunkSync(((int)lot.Center.x - 2 + _i) >> 4, (int)lot.Center.z >> 4).GetTerrainHeight(((int)lot.Center.x - 2 + _i) & 15, (int)lot.Center.z & 15)).ToArray();
		Assert.Single(lotHeights.Distinct());
		// More than five distinct heights at local (3, 3) across the chunks shows the terrain is
		// not flat.
		int[] heights = world.ChunkCache.GetChunks().Select((Chunk _c) => (int)_c.GetTerrainHeight(3, 3)).Distinct().ToArray();
		Assert.True(heights.Length > 5);
		// The same seed with a smaller radius must give the same spawn chunk, while seed 777 must
		// not.
		Assert.Equal(WorldGenTests.spawnChunk(world), WorldGenTests.spawnChunk(WorldGenTests.generate(12345, 1)));
		Assert.NotEqual(WorldGenTests.spawnChunk(world), WorldGenTests.spawnChunk(WorldGenTests.generate(777, 1)));
	}

	[Fact]
	public void RiverPointsGiveTheRiverBiomeAndRoadsLieAtTheBaseLevel()
	{
		World world = WorldGenTests.generate(12345, 0);
		BiomeGeneratorFromBiomeCellData biomes = new BiomeGeneratorFromBiomeCellData(12345, null);
		BiomeCell cell = BiomeGrid.Instance.GetBiomeCellByWorldPos(128, 128);
		BiomeCell.Path river = cell.Paths.Single((BiomeCell.Path _p) => _p.Type == BiomeCell.PathType.River);
		BiomeCell.Path road = cell.Paths.Single((BiomeCell.Path _p) => _p.Type != BiomeCell.PathType.River);
		Vector2 onRiver = river.Points[1].Point;
		float intensity;
		Assert.Equal(6, biomes.GetBiomeAt((int)onRiver.x, (int)onRiver.y, out intensity).BiomeID);
		Assert.Equal(cell.GetBiomeID(), biomes.GetBiomeAt((int)cell.Center.x, (int)cell.Center.y, out intensity).BiomeID);
		// The intensity at (128, 128) must equal the distance from the cell center divided by 1.6
		// cell sizes. A null biome turns the expected value into -1.
		Assert.Equal(cell.GetDistanceFromCenter(new Vector2(128f, 128f)) / (BiomeGrid.CellSize * 1.6f), biomes.GetBiomeAt(128, 128, out intensity) != null ? intensity : -1f);
		TerrainFromBiomeCellData terrain = new TerrainFromBiomeCellData();
		terrain.Init(world, biomes, 12345);
		Vector2 onRoad = road.Points[1].Point;
		BiomeDefinition bd = biomes.GetBiomeAt((int)onRoad.x, (int)onRoad.y, out intensity);
		// A road point sits at height 63 and a river point below 62, so the river lies lower than
		// the road.
		Assert.Equal(63, terrain.GetTerrainHeightAt((int)onRoad.x, (int)onRoad.y, bd, intensity));
		bd = biomes.GetBiomeAt((int)onRiver.x, (int)onRiver.y, out intensity);
		Assert.True(terrain.GetTerrainHeightAt((int)onRiver.x, (int)onRiver.y, bd, intensity) < 62);
		// Humidity repeats at the same point and differs from the temperature there.
		Assert.Equal(biomes.GetHumidityAt(10, 20), biomes.GetHumidityAt(10, 20));
		Assert.NotEqual(biomes.GetHumidityAt(10, 20), biomes.GetTemperatureAt(10, 20));
	}

	[Fact]
	public void ALotHeightIsTakenOnceAndKeptForTheWholeLot()
	{
		World world = WorldGenTests.generate(12345, 0);
		BiomeGeneratorFromBiomeCellData biomes = new BiomeGeneratorFromBiomeCellData(12345, null);
		TerrainFromBiomeCellData terrain = new TerrainFromBiomeCellData();
		terrain.Init(world, biomes, 12345);
		BiomeCell cell = BiomeGrid.Instance.GetBiomeCellByWorldPos(128, 128);
		BiomeCell.Lot lot = cell.Lots[0];
		// With the lot height set to 70.5, the terrain height is 70 both at the center and just
		// inside the lot's corner, while lot.Height keeps 70.5.
		cell.SetLotHeight(70.5f, lot);
		float intensity;
		BiomeDefinition bd = biomes.GetBiomeAt((int)lot.Center.x, (int)lot.Center.z, out intensity);
		Assert.Equal(70, terrain.GetTerrainHeightAt((int)lot.Center.x, (int)lot.Center.z, bd, intensity));
		Assert.Equal(70, terrain.GetTerrainHeightAt((int)lot.Area.xMin + 1, (int)lot.Area.yMin + 1, bd, intensity));
		Assert.Equal(70.5f, lot.Height);
	}

	[Fact]
	public void DecorationNeedsAllThreeNeighboursAndSubBiomesStayInBounds()
	{
		GameTest.LoadShippedBlocks();
		// The road element for this colour comes from WorldBiomes.Instance and lives on after this
		// test. Its block is set to air and its model name to one that is not loaded, and both are
		// restored in finally.
		PoiMapElement road = WorldBiomes.Instance.getPoiForColor(0x806f52);
		BlockValue gravel = road.m_BlockValue;
		road.m_BlockValue = BlockValue.Air;
		road.m_sModelName = "missingModel";
		try
		{
			// Even with these settings, radius 3 still yields 7 × 7 = 49 chunks.
			Assert.Equal(49, WorldGenTests.generate(12345, 3).ChunkCache.Count);
		}
		finally
		{
			road.m_BlockValue = gravel;
			road.m_sModelName = null;
		}
		World world = WorldGenTests.generate(12345, 0);
		// With radius 0 the neighbours that decoration needs are absent, and the message is
		// expected in the captured output.
		Assert.Contains("Adjacent chunk missing on decoration", this.Printed);
		BiomeGeneratorFromBiomeCellData biomes = new BiomeGeneratorFromBiomeCellData(12345, null);
		Chunk chunk = world.ChunkCache.GetChunks()[0];
		byte[] before = WorldGenTests.bytes(world, chunk.X, chunk.Z);
		// One neighbour is passed as null, so the chunk's serialized bytes must come out
		// unchanged.
		new WorldDecoratorFromBiomeCellData(biomes, null).DecorateChunkOverlapping(world, chunk, chunk, null, chunk, 12345);
		Assert.Equal(before, WorldGenTests.bytes(world, chunk.X, chunk.Z));
		// A null biome gives -1, and so does biome definition 2 at (5, 0, 5).
		Assert.Equal(-1, biomes.GetSubBiomeIdxAt(null, 0, 0, 0, 0f));
		Assert.Equal(-1, biomes.GetSubBiomeIdxAt(BiomeGrid.Instance.BiomeDefinitions[2], 5, 0, 5, 0f));
		BiomeDefinition forest = BiomeGrid.Instance.BiomeDefinitions[1];
		// 400 spread-out points in biome 1 must give only -1 or valid sub-biome indices, with 0
		// among them.
		int[] found = Enumerable.Range(0, 400).Select((int _i) => biomes.GetSubBiomeIdxAt(forest, _i * 37, 0, _i * 11, 0f)).Distinct().ToArray();
		Assert.All(found, (int _i) => Assert.InRange(_i, -1, forest.subbiomes.Count - 1));
		Assert.Contains(0, found);
	}
}

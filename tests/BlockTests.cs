/*
 * Drives block behaviour through a test world: farmland watering, drying and reverting, crop
 * pickup and trampling, door ownership kept on the lower half and saved with the chunk, an
 * editor-only lamp, a lockable container's tile entity, light and particles, blocks that fall
 * without support, bouncing and slowing blocks, and a connected block's passability and light.
 * Each test builds its own world with GameTest.ManagerWithWorld and names blocks by their numeric
 * type in Block.list, so the assertions hold only for what those types are defined as.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BlockTests : GameTest
{
	/// <summary>
	/// The farmland position shared by the farmland tests; whatever stands on it is at (5,10,5).
	/// </summary>
	private static readonly Vector3i farm = new Vector3i(5, 9, 5);

	private static BlockValue block(int _type, byte _meta)
	{
		BlockValue bv = new BlockValue(_type);
		bv.meta = _meta;
		return bv;
	}

	[Fact]
	public void FarmlandIsWateredByTheWorldsTicksAndDriesAwayFromWater()
	{
		World world = GameTest.ManagerWithWorld().World;
		// Type 4 is the farmland and type 3 the water, here 4 blocks away along x; one tick sets
		// meta to 7 and meta2 to 1.
		world.SetBlockRPC(BlockTests.farm, new BlockValue(4));
		world.SetBlockRPC(new Vector3i(9, 9, 5), new BlockValue(3));
		world.Tick(1f);
		Assert.Equal(7, world.GetBlock(BlockTests.farm).meta);
		Assert.Equal(1, world.GetBlock(BlockTests.farm).meta2);
		// Replacing the water with type 1 leaves the farmland dry: the next tick lowers meta by
		// one, 7 to 6, and clears meta2.
		world.SetBlockRPC(new Vector3i(9, 9, 5), new BlockValue(1));
		world.Tick(1f);
		Assert.Equal(6, world.GetBlock(BlockTests.farm).meta);
		Assert.Equal(0, world.GetBlock(BlockTests.farm).meta2);
	}

	/// <summary>
	/// Reach is 4 in x and z, the corner (1,9,1) included since it is 4 away on both axes, on the
	/// farmland's layer and the one above; 5 along x, one below and two above miss. From meta 3 a
	/// watered tick gives 7 and a dry one lowers it to 2.
	/// </summary>
	[Theory]
	[InlineData(9, 10, 5, true)]
	[InlineData(1, 9, 1, true)]
	[InlineData(10, 9, 5, false)]
	[InlineData(5, 8, 5, false)]
	[InlineData(5, 11, 5, false)]
	public void FarmlandFindsWaterWithinFourOnItsLayerAndTheOneAbove(int _x, int _y, int _z, bool _watered)
	{
		World world = GameTest.ManagerWithWorld().World;
		world.SetBlockRPC(BlockTests.farm, BlockTests.block(4, 3));
		world.SetBlockRPC(new Vector3i(_x, _y, _z), new BlockValue(3));
		world.Tick(1f);
		Assert.Equal(_watered ? 7 : 2, world.GetBlock(BlockTests.farm).meta);
	}

	[Fact]
	public void DryFarmlandRevertsUnlessAPlantGrowsOnItAndWhatStandsOnItMustBePlantable()
	{
		World world = GameTest.ManagerWithWorld().World;
		world.SetBlockRPC(BlockTests.farm, new BlockValue(4));
		// A type 5 crop on top keeps meta 0 farmland from reverting on a tick; once the crop is
		// gone the next tick turns it into type 2.
		world.SetBlockRPC(BlockTests.farm + Vector3i.up, new BlockValue(5));
		world.Tick(1f);
		Assert.Equal(4, world.GetBlock(BlockTests.farm).type);
		world.SetBlockRPC(BlockTests.farm + Vector3i.up, BlockValue.Air);
		world.Tick(1f);
		Assert.Equal(2, world.GetBlock(BlockTests.farm).type);
		world.SetBlockRPC(BlockTests.farm, BlockTests.block(4, 7));
		// Placing type 1 on wet farmland (meta 7) reverts it at once, with no tick, so what stands
		// on farmland must be plantable.
		world.SetBlockRPC(BlockTests.farm + Vector3i.up, new BlockValue(1));
		Assert.Equal(2, world.GetBlock(BlockTests.farm).type);
	}

	[Fact]
	public void AnEntityOnFarmlandRevertsItSooner()
	{
		World world = GameTest.ManagerWithWorld().World;
		world.SetBlockRPC(BlockTests.farm, BlockTests.block(4, 7));
		Entity entity = GameTest.Player(world, "walker", new Vector3(5.5f, 10f, 5.5f));
		// At most 300 updates of 0.02 s, about 6 s of game time, stopping as soon as the block is
		// no longer type 4; the walker stands on it at y 10.
		for (int i = 0; i < 300 && world.GetBlock(BlockTests.farm).type == 4; i++)
		{
			world.UpdateEntity(entity, 0.02f);
		}
		Assert.Equal(2, world.GetBlock(BlockTests.farm).type);
	}

	[Fact]
	public void CropsPickedUpGoToBagAndBeltAndWhatDoesNotFitIsDropped()
	{
		GameManager gameManager = GameTest.ManagerWithWorld();
		World world = gameManager.World;
		// Three crops stacked at y 10 to 12; each reads meta 3 once placed.
		for (int y = 10; y < 13; y++)
		{
			world.SetBlockRPC(new Vector3i(5, y, 5), new BlockValue(5));
		}
		Assert.All(new int[] { 10, 11, 12 }, (int _y) => Assert.Equal(3, world.GetBlock(5, _y, 5).meta));
		EntityPlayer player = GameTest.Player(world, "picker", new Vector3(5f, 10f, 4f));
		new GameObject("Inventory").AddComponent<NGuiInvGridCrafting>().Init(player);
		Block corn = Block.list[5];
		Assert.Equal("Press <{0}> to pick up 6 corn", corn.GetActivationText(world, world.GetBlock(5, 11, 5), new Vector3i(5, 11, 5), player));
		ItemValue cornItem = ItemBase.GetItem("corn");
		// Bag slot 0 gets 8 and belt slot 0 gets 9, every other slot 10, leaving room for 2 and 1:
		// of the 6 corn picked, 3 fit and the other 3 are dropped as one item entity.
		for (int i = 0; i < player.bag.Length; i++)
		{
			player.bag[i] = new InventoryField(cornItem, (i == 0) ? 8 : 10);
		}
		for (int i = 1; i < player.inventory.slots.Length; i++)
		{
			player.inventory.slots[i] = new InventoryField(cornItem, 10);
		}
		player.inventory.slots[0] = new InventoryField(cornItem, 9);
		// Picking the middle crop turns it to air and leaves the crop above with meta 1; the other
		// OnBlockActivated overload on the bottom crop returns false and leaves it in place.
		Assert.True(corn.OnBlockActivated(0, world, 0, new Vector3i(5, 11, 5), world.GetBlock(5, 11, 5), player));
		Assert.Equal(10, player.bag[0].count);
		Assert.Equal(10, player.inventory.slots[0].count);
		Assert.Equal(0, world.GetBlock(5, 11, 5).type);
		Assert.Equal(new string[] { "item_pickup", "itemdropped" }, player.GetComponent<AudioSource>().played);
		EntityItem dropped = world.GetEntities().OfType<EntityItem>().Single();
		Assert.Equal(3, dropped.itemStack.count);
		Assert.Equal(cornItem.rawData, dropped.itemStack.itemValue.rawData);
		Assert.Equal(1, world.GetBlock(5, 12, 5).meta);
		Assert.False(corn.OnBlockActivated(world, 0, new Vector3i(5, 10, 5), world.GetBlock(5, 10, 5), player));
		Assert.Equal(5, world.GetBlock(5, 10, 5).type);
	}

	[Fact]
	public void AnEntityWalkingOnCropsDestroysThemUnlessTheyStandOnAir()
	{
		GameManager gameManager = GameTest.ManagerWithWorld();
		World world = gameManager.World;
		world.SetBlockRPC(new Vector3i(5, 10, 5), new BlockValue(5));
		world.SetBlockRPC(new Vector3i(7, 10, 5), new BlockValue(5));
		world.SetBlockRPC(new Vector3i(7, 9, 5), BlockValue.Air);
		// The walker starts on the crop at (5,10,5), and the destroy sound comes from the game
		// manager's AudioSource, not the player's.
		Entity walker = GameTest.Player(world, "walker", new Vector3(5.5f, 10f, 5.5f));
		world.UpdateEntity(walker, 0.02f);
		Assert.Equal(0, world.GetBlock(5, 10, 5).type);
		Assert.Equal(new string[] { "destroy_plant" }, gameManager.GetComponent<AudioSource>().played);
		// Over the crop at (7,10,5), whose block below was cleared to air, the update leaves the
		// crop standing.
		walker.position = new Vector3(7.5f, 10.2f, 5.5f);
		world.UpdateEntity(walker, 0.02f);
		Assert.Equal(5, world.GetBlock(7, 10, 5).type);
	}

	[Fact]
	public void TheDoorOwnerIsKeptOnTheLowerHalfAndOnlyTheOwnerHasAccess()
	{
		World world = GameTest.ManagerWithWorld().World;
		Vector3i lower = new Vector3i(5, 10, 5);
		Vector3i upper = new Vector3i(5, 11, 5);
		world.SetBlockRPC(lower, new BlockValue(6));
		world.SetBlockRPC(upper, new BlockValue(6));
		EntityPlayer owner = GameTest.Player(world, "Alice", Vector3.zero);
		EntityPlayer other = GameTest.Player(world, "Bob", Vector3.zero);
		Block door = Block.list[6];
		// The owner is assigned through the upper half but stored in the lower half's tile entity;
		// the check uses the lower-case name.
		door.AssignOwner(world, 0, upper, world.GetBlock(upper), owner);
		Assert.True(((SecureTileEntity)world.GetTileEntity(lower)).IsUserAllowed("alice"));
		Assert.Equal("Press <{0}> to use", door.GetActivationText(world, world.GetBlock(upper), upper, owner));
		Assert.Equal("No Access", door.GetActivationText(world, world.GetBlock(lower), lower, other));
		// Beside the door, where there is no tile entity, the text is empty.
		Assert.Equal(string.Empty, door.GetActivationText(world, world.GetBlock(lower), new Vector3i(6, 10, 5), owner));
		// Block.list is shared, so the Window tag is removed again after the null check.
		door.tags.Add(BlockTags.Window);
		Assert.Null(door.GetActivationText(world, world.GetBlock(lower), lower, owner));
		door.tags.Remove(BlockTags.Window);
		Chunk chunk = world.ChunkCache.GetChunkSync(0, 0);
		MemoryStream stream = new MemoryStream();
		// Writing and reading chunk (0,0) keeps the door's tile entity, looked up by the position
		// inside the chunk.
		chunk.write(new BinaryWriter(stream));
		stream.Position = 0;
		Chunk read = new Chunk();
		read.read(new BinaryReader(stream), 0);
		SecureDoorTileEntity te = (SecureDoorTileEntity)read.GetTileEntity(World.toBlock(lower));
		Assert.True(te.IsUserAllowed("alice"));
		Assert.False(te.IsUserAllowed("bob"));
		// Replacing the lower half with type 22 removes its tile entity.
		world.SetBlockRPC(lower, new BlockValue(22));
		Assert.Null(world.GetTileEntity(lower));
	}

	[Fact]
	public void TheLightSwitchesOnlyInTheEditor()
	{
		World world = GameTest.ManagerWithWorld().World;
		Vector3i pos = new Vector3i(5, 10, 5);
		world.SetBlockRPC(pos, new BlockValue(7));
		Block lamp = Block.list[7];
		EntityPlayer player = GameTest.Player(world, "editor", Vector3.zero);
		// Outside the editor the lamp gives no text or commands and does not activate.
		Assert.Null(lamp.GetActivationText(world, world.GetBlock(pos), pos, player));
		Assert.Empty(lamp.GetActivationCommands(world, world.GetBlock(pos), pos, player));
		Assert.False(lamp.OnBlockActivated(world, 0, pos, world.GetBlock(pos), player));
		world.isEditor = true;
		Assert.Equal("Switch light on", lamp.GetActivationText(world, world.GetBlock(pos), pos, player));
		Assert.Equal("light", lamp.GetActivationCommands(world, world.GetBlock(pos), pos, player)[0].text);
		Assert.Equal(0, lamp.GetLightValue(world.GetBlock(pos)));
		// Switching on sets meta 2 and light 15, turns on the LightLOD under the block entity's
		// Light child and lights the block above to full brightness; a second activation switches
		// it off.
		Assert.True(lamp.OnBlockActivated(world, 0, pos, world.GetBlock(pos), player));
		LightLOD light = world.ChunkCache.GetChunkSync(0, 0).GetBlockEntity(pos).transform.Find("Light").GetComponent<LightLOD>();
		Assert.True(light.isOn);
		Assert.Equal(2, world.GetBlock(pos).meta);
		Assert.Equal(15, lamp.GetLightValue(world.GetBlock(pos)));
		Assert.Equal("Switch light off", lamp.GetActivationText(world, world.GetBlock(pos), pos, player));
		Assert.Equal(1f, world.GetLightBrightness(pos + Vector3i.up));
		lamp.OnBlockActivated(world, 0, pos, world.GetBlock(pos), player);
		Assert.False(light.isOn);
	}

	[Fact]
	public void TheLockableContainerKeepsItsTileEntityLightAndParticlesWithItsBlock()
	{
		GameManager gameManager = GameTest.ManagerWithWorld();
		new GameObject("Windows").AddComponent<NGUIWindowManager>();
		World world = gameManager.World;
		Vector3i pos = new Vector3i(21, 10, 5);
		// The container goes into chunk (1,0); its tile entity's local position (5,10,5) puts x 21
		// at 21 - 16 = 5 within that chunk.
		world.ChunkCache.AddChunkSync(new Chunk(1, 0));
		world.SetBlockRPC(pos, new BlockValue(8));
		Assert.IsType<LootContainerTileEntity>(world.GetTileEntity(pos));
		Assert.Equal(new Vector3i(5, 10, 5), world.GetTileEntity(pos).localChunkPos);
		EntityPlayer player = GameTest.Player(world, "looter", Vector3.zero);
		// Opening the container clears AimingGun, makes the player the lock holder and opens the
		// loot window.
		player.AimingGun = true;
		Block chest = Block.list[8];
		Assert.True(chest.OnBlockActivated(0, world, 0, pos, world.GetBlock(pos), player));
		Assert.False(player.AimingGun);
		Assert.Equal(player.entityId, gameManager.GetTileEntityLockHolder(pos));
		Assert.True(NGUIWindowManager.Instance.IsOpen(EnumNGUIWindow.Loot));
		Assert.Equal(0, chest.GetLightValue(world.GetBlock(pos)));
		Assert.False(gameManager.HasBlockParticleEffect(pos));
		// Meta 1 gives light 15 and a particle effect at the block; setting meta back to 0 removes
		// the effect.
		world.SetBlockRPC(pos, BlockTests.block(8, 1));
		Assert.Equal(15, chest.GetLightValue(world.GetBlock(pos)));
		Assert.True(gameManager.HasBlockParticleEffect(pos));
		world.SetBlockRPC(pos, BlockTests.block(8, 0));
		Assert.False(gameManager.HasBlockParticleEffect(pos));
		chest.AssignOwner(world, 0, pos, world.GetBlock(pos), player);
		world.SetBlockRPC(pos, BlockValue.Air);
		Assert.Null(world.GetTileEntity(pos));
	}

	[Fact]
	public void ASupportedBlockFallsOnlyWithTheSupportBelowIt()
	{
		World world = GameTest.ManagerWithWorld().World;
		Vector3i torch = new Vector3i(5, 10, 5);
		// Type 9 stays while type 2 is below it; with only type 1 beside it left, clearing the
		// block below removes it.
		world.SetBlockRPC(torch, new BlockValue(9));
		world.SetBlockRPC(new Vector3i(6, 10, 5), new BlockValue(1));
		world.SetBlockRPC(new Vector3i(5, 9, 5), new BlockValue(2));
		Assert.Equal(9, world.GetBlock(torch).type);
		world.SetBlockRPC(new Vector3i(5, 9, 5), BlockValue.Air);
		Assert.Equal(0, world.GetBlock(torch).type);
		// Seed 3 makes the 500 draws repeatable; their metas span 0 to 14.
		System.Random random = new System.Random(3);
		int[] metas = Enumerable.Range(0, 500).Select((int _i) => (int)Block.list[9].OnBlockPlaced(new BlockValue(9), random).meta).ToArray();
		Assert.Equal(0, metas.Min());
		Assert.Equal(14, metas.Max());
	}

	[Fact]
	public void EntitiesBounceSlowDownAndFindTheBlocksTheyMoveOver()
	{
		World world = GameTest.ManagerWithWorld().World;
		world.SetBlockRPC(new Vector3i(5, 9, 5), new BlockValue(10));
		Entity jumper = GameTest.Player(world, "jumper", new Vector3(5.5f, 10f, 5.5f));
		// After one update on type 10 the jumper is on the ground with upward motion 3, and the
		// next update lifts it above y 10.
		world.UpdateEntity(jumper, 0.02f);
		Assert.True(jumper.onGround);
		Assert.Equal(3f, jumper.motion.y);
		world.UpdateEntity(jumper, 0.02f);
		Assert.True(jumper.position.y > 10f);
		world.SetBlockRPC(new Vector3i(2, 9, 2), new BlockValue(11));
		Entity wader = GameTest.Player(world, "wader", new Vector3(2.5f, 11f, 2.5f));
		wader.speed = 12f;
		// 40 updates of 0.02 s let the wader, starting at y 11, settle on type 11, whose top is 9
		// + 15/16 = 9.9375, with its speed at 0.
		for (int i = 0; i < 40; i++)
		{
			world.UpdateEntity(wader, 0.02f);
		}
		Assert.Equal(9f + 15f / 16f, wader.position.y, 3);
		Assert.Equal(0f, wader.speed);
		// The box is inset 1/16 on every side but the bottom: 2 + 0.0625 = 2.0625, 3 - 0.0625 =
		// 2.9375, 10 - 0.0625 = 9.9375.
		Bounds box = Block.list[11].GetBounds(new BlockValue(11), new Vector3(2f, 9f, 2f))[0];
		Assert.Equal(new Vector3(2.0625f, 9f, 2.0625f), box.min);
		Assert.Equal(new Vector3(2.9375f, 9.9375f, 2.9375f), box.max);
		Assert.True(Block.list[12].IsSolidTop());
		Assert.False(Block.list[5].IsSolidTop());
		Assert.Equal(BlockFace.Top, Block.list[10].GetSupportFace());
	}

	/// <summary>
	/// An empty subclass, so the test sees ConnectedBlock's own behaviour.
	/// </summary>
	private class Pipe : ConnectedBlock
	{
	}

	[Fact]
	public void ConnectedBlocksLetNothingPassAndDimLightWhereLiquid()
	{
		GameTest.LoadShippedBlocks();
		// With type 3's material, the one the test treats as liquid, the pipe attenuates light by
		// 40; with type 1's it attenuates by 0.
		Pipe pipe = new Pipe { blockMaterial = Block.list[3].blockMaterial };
		Assert.True(pipe.needsTicks);
		Assert.False(pipe.CanPassThrough(new BlockValue(3), BlockFace.North));
		Assert.Equal(40, pipe.GetLightAttenuation());
		// The null casts choose the World2 or the IBlockAccess overload; with World2 a type 3
		// block gives its meta 5 and a type 1 block -1, while the IBlockAccess overload gives 0
		// for type 3 with meta 9.
		Assert.Equal(5, pipe.GetConnectedMetadata((World2)null, 0, 0, 0, BlockTests.block(3, 5)));
		Assert.Equal(-1, pipe.GetConnectedMetadata((World2)null, 0, 0, 0, BlockTests.block(1, 5)));
		Assert.Equal(0, pipe.GetConnectedMetadata((IBlockAccess)null, 0, 0, 0, BlockTests.block(3, 9)));
		pipe.blockMaterial = Block.list[1].blockMaterial;
		Assert.Equal(0, pipe.GetLightAttenuation());
	}
}

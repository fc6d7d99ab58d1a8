/*
 * Each test builds a small structure of one block type in a world with its own BlockPhysics, then
 * cuts or extends it. It advances the engine in 0.05 s frames and checks block types and stability
 * values. physicsWorld fixes the isolation budget per test, build places blocks from flat x, y, z
 * triples, and run drives the frames.
 */
using UnityEngine;
using Xunit;

public class PhysicsTests : GameTest
{
	private const int planks = 22;

	private static World physicsWorld(int _maxIsolationSize)
	{
		GameManager gameManager = GameTest.ManagerWithWorld();
		World world = gameManager.World;
		Engine.Frame(0f);
		world.blockPhysics = new BlockPhysics();
		world.blockPhysics.Initialize(gameManager, world);
		// Set after Initialize, so the budget chosen by the test is the one in force.
		world.blockPhysics.maxIsolationSize = _maxIsolationSize;
		return world;
	}

	private static void build(World _world, int _type, params int[] _xyz)
	{
		// Reads triples; a length not divisible by three reads past the array end and throws.
		for (int i = 0; i < _xyz.Length; i += 3)
		{
			_world.SetBlockRPC(new Vector3i(_xyz[i], _xyz[i + 1], _xyz[i + 2]), new BlockValue(_type));
		}
	}

	private static void run(float _seconds)
	{
		// Float steps of 0.05 give about 20 frames per second asked for, at most one more from
		// rounding.
		for (float t = 0f; t < _seconds; t += 0.05f)
		{
			Engine.Frame(0.05f);
		}
	}

	[Fact]
	public void APillarIsGroundedItsOverhangDecaysAndCuttingItsBaseMakesItFall()
	{
		World world = PhysicsTests.physicsWorld(1000);
		PhysicsTests.build(world, PhysicsTests.planks, 5, 10, 5, 5, 11, 5, 5, 12, 5, 6, 12, 5, 7, 12, 5);
		// The pillar cells read 15 and stability drops by one per block outward: (6, 12, 5) is 14
		// and (7, 12, 5) is 13.
		Assert.Equal(new byte[] { 15, 15, 15, 14, 13 }, new byte[] { world.GetStability(5, 10, 5), world.GetStability(5, 11, 5), world.GetStability(5, 12, 5), world.GetStability(6, 12, 5), world.GetStability(7, 12, 5) });
		world.SetBlockRPC(new Vector3i(5, 10, 5), BlockValue.Air);
		// The far end drops to 0 at once, before any frame runs.
		Assert.Equal(0, world.GetStability(7, 12, 5));
		PhysicsTests.run(3f);
		// After the base is cut, the column sits one lower, filling (5, 10, 5) and (5, 11, 5) with
		// (5, 12, 5) empty, and both checked overhang blocks land at y 10.
		Assert.Equal(new int[] { PhysicsTests.planks, PhysicsTests.planks, 0, PhysicsTests.planks, PhysicsTests.planks, 0 }, new int[] { world.GetBlock(5, 10, 5).type, world.GetBlock(5, 11, 5).type, world.GetBlock(5, 12, 5).type, world.GetBlock(6, 10, 5).type, world.GetBlock(7, 10, 5).type, world.GetBlock(7, 12, 5).type });
		Assert.True(PerformanceMonitor.Counters.ContainsKey(string.Empty));
	}

	[Fact]
	public void AStructureLargerThanTheIsolationBudgetIsLeftStanding()
	{
		World world = PhysicsTests.physicsWorld(5);
		// Seven blocks, over the budget of five set above.
		PhysicsTests.build(world, PhysicsTests.planks, 5, 10, 5, 5, 11, 5, 6, 11, 5, 7, 11, 5, 8, 11, 5, 9, 11, 5, 10, 11, 5);
		PhysicsTests.run(0.5f);
		world.SetBlockRPC(new Vector3i(5, 10, 5), BlockValue.Air);
		PhysicsTests.run(2f);
		Assert.Equal(PhysicsTests.planks, world.GetBlock(10, 11, 5).type);
		Assert.Equal(0, world.GetStability(10, 11, 5));
	}

	[Fact]
	public void AnOverhangHeavierThanItsHoldFalls()
	{
		World world = PhysicsTests.physicsWorld(1000);
		PhysicsTests.build(world, 2, 5, 10, 5, 5, 11, 5, 5, 12, 5, 6, 12, 5, 7, 12, 5, 8, 12, 5);
		PhysicsTests.run(1f);
		Assert.Equal(2, world.GetBlock(8, 12, 5).type);
		PhysicsTests.build(world, 2, 9, 12, 5);
		PhysicsTests.run(2f);
		Assert.Equal(0, world.GetBlock(9, 12, 5).type);
		Assert.Equal(2, world.GetBlock(9, 10, 5).type);
	}
}

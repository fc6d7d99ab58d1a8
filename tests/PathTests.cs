/*
 * Each test builds blocks in a fresh world around one player standing in cell (2, 10, 8). It then
 * runs a PathFinder over the 16 by 16 column of chunk 0 toward a cell at height 10 and checks the
 * returned nodes. The helpers share the world and walker fields: wall lays the obstacle, path
 * searches with only the door and climbing flags varied, and reaches checks the last node. The
 * range, the 40f argument and the other flags stay fixed, so a change in outcome comes from the
 * blocks and the flag under test.
 */
using System.Linq;
using Legacy;
using UnityEngine;
using Xunit;

public class PathTests : GameTest
{
	private World world;

	private EntityPlayer walker;

	public PathTests()
	{
		this.world = GameTest.ManagerWithWorld().World;
		this.walker = GameTest.Player(this.world, "walker", new Vector3(2.5f, 10f, 8.5f));
		this.world.UpdateEntity(this.walker, 0f);
	}

	/// <summary>
	/// A wall 3 high at x = 7 across the chunk, with an opening at z = 8 that holds the given
	/// block, or none.
	/// </summary>
	private void wall(int _height, int _inOpening, int _openingMeta)
	{
		for (int z = 0; z < 16; z++)
		{
			for (int y = 10; y < 10 + _height; y++)
			{
				// Only the two lowest cells at z = 8 (y 10 and 11) take _inOpening; with _height 3
				// the cell at y 12 above the opening is type 1 like the rest. The meta goes on
				// every block of the wall, not just the opening.
				BlockValue bv = new BlockValue((z == 8 && y < 12) ? _inOpening : 1);
				bv.meta = (byte)_openingMeta;
				this.world.SetBlockRPC(new Vector3i(7, y, z), bv);
			}
		}
	}

	private PathEntity path(bool _canOpenDoors, bool _canClimbLadders, int _x, int _z)
	{
		// A new access over x and z 0 to 15 and y 0 to 255 is built for each search, so it sees
		// every block set since the last call.
		ChunkBlockAccess access = new ChunkBlockAccess(1);
		access.Init(this.world, 0, 0, 0, 15, 255, 15);
		PathFinder finder = new PathFinder(access, _canOpenDoors, false, false, false, _canClimbLadders, false);
		return finder.Calculate(this.walker, _x, 10, _z, 40f, false);
	}

	private static bool reaches(PathEntity _path, int _x, int _z)
	{
		// Only the final node is checked, so a partial path ending elsewhere gives false; a null
		// path or an empty points array throws here instead.
		PathNode last = _path.points[_path.points.Length - 1];
		return last.X == _x && last.Y == 10 && last.Z == _z;
	}

	[Fact]
	public void APathGoesAroundAWallAndNeverThroughIt()
	{
		for (int z = 3; z < 14; z++)
		{
			this.world.SetBlockRPC(new Vector3i(7, 10, z), new BlockValue(1));
			this.world.SetBlockRPC(new Vector3i(7, 11, z), new BlockValue(1));
		}
		PathEntity found = this.path(false, false, 12, 8);
		Assert.True(PathTests.reaches(found, 12, 8));
		Assert.Equal(2, found.points[0].X);
		Assert.DoesNotContain(found.points, (PathNode _p) => _p.X == 7 && _p.Z >= 3 && _p.Z < 14);
		// The wall spans z 3 to 13 at height 2, so a path must step past one of its ends, into z <
		// 3 or z >= 14.
		Assert.Contains(found.points, (PathNode _p) => _p.Z < 3 || _p.Z >= 14);
		// Asking for the walker's own cell gives null, not a one-node path.
		Assert.Null(this.path(false, false, 2, 8));
	}

	/// <summary>
	/// Rows: a type 6 opening with meta 0 blocks a walker that can't open doors, lets one that can
	/// through, and with meta 1 the non-opener gets through as well.
	/// </summary>
	[Theory]
	[InlineData(0, false, false)]
	[InlineData(0, true, true)]
	[InlineData(1, false, true)]
	public void DoorsLetThroughWhenOpenOrWhenTheEntityOpensThem(int _doorMeta, bool _canOpenDoors, bool _through)
	{
		this.wall(3, 6, _doorMeta);
		PathEntity found = this.path(_canOpenDoors, false, 12, 8);
		Assert.Equal(_through, PathTests.reaches(found, 12, 8));
		Assert.Equal(_through, found.points.Any((PathNode _p) => _p.X == 7));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ALadderTakesAClimberOverAWall(bool _canClimbLadders)
	{
		this.wall(3, 1, 0);
		// Type 21 fills x = 6, z = 8 from y 10 to 12 against the solid wall, so only a finder
		// built with climbing on crosses, and only its path holds climbing nodes.
		for (int y = 10; y < 13; y++)
		{
			this.world.SetBlockRPC(new Vector3i(6, y, 8), new BlockValue(21));
		}
		PathEntity found = this.path(false, _canClimbLadders, 12, 8);
		Assert.Equal(_canClimbLadders, PathTests.reaches(found, 12, 8));
		Assert.Equal(_canClimbLadders, found.points.Any((PathNode _p) => _p.isClimbing));
	}

	[Fact]
	public void AWindowLetsABreakerOneCellTallThrough()
	{
		Block.list[22].tags.Add(BlockTags.Window);
		this.wall(3, 22, 0);
		// A height under one cell lets the walker use the gap; the second PathFinder flag is the
		// only one set, and the opening cells carry the Window tag added to type 22 above.
		this.walker.height = 0.9f;
		ChunkBlockAccess access = new ChunkBlockAccess(1);
		access.Init(this.world, 0, 0, 0, 15, 255, 15);
		PathEntity found = new PathFinder(access, false, true, false, false, false, false).Calculate(this.walker, 12, 10, 8, 40f, false);
		Assert.True(PathTests.reaches(found, 12, 8));
	}

	[Fact]
	public void ASwimmerAlreadyAtItsTargetStillAvoidsWaterOnItsNextSearch()
	{
		ChunkBlockAccess access = new ChunkBlockAccess(1);
		access.Init(this.world, 0, 0, 0, 15, 255, 15);
		PathFinder finder = new PathFinder(access, false, false, true, true, false, false);
		this.world.SetBlockRPC(new Vector3i(2, 10, 8), new BlockValue(3));
		// With type 3 placed in the walker's own cell, a search one cell up returns null.
		Assert.Null(finder.Calculate(this.walker, 2, 11, 8, 40f, false));
		this.world.SetBlockRPC(new Vector3i(2, 10, 8), BlockValue.Air);
		for (int z = 0; z < 16; z++)
		{
			this.world.SetBlockRPC(new Vector3i(7, 10, z), new BlockValue(3));
		}
		// The same finder is reused after that first search, and a row of type 3 across x = 7 at y
		// 10 still stops it reaching (12, 8).
		Assert.False(PathTests.reaches(finder.Calculate(this.walker, 12, 10, 8, 40f, false), 12, 8));
	}

	[Fact]
	public void AWalledOffTargetGivesThePathToTheClosestNode()
	{
		for (int x = 10; x < 15; x++)
		{
			for (int z = 6; z < 11; z++)
			{
				for (int y = 10; y < 13; y++)
				{
					// Only the ring's faces are set, leaving x 11 to 13, z 7 to 9 hollow, so the
					// target (12, 8) is enclosed on all four sides.
					if (x == 10 || x == 14 || z == 6 || z == 10)
					{
						this.world.SetBlockRPC(new Vector3i(x, y, z), new BlockValue(1));
					}
				}
			}
		}
		PathEntity found = this.path(false, false, 12, 8);
		PathNode last = found.points[found.points.Length - 1];
		// (9, 10, 8) is the open cell just west of the ring on the target's row, the reachable
		// node nearest to the target.
		Assert.Equal(new Vector3i(9, 10, 8), new Vector3i(last.X, last.Y, last.Z));
	}
}

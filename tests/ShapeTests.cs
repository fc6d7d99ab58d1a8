/*
 * Checks block shapes from the shipped block definitions: how rotation indices step in each
 * direction, and what collision boxes, step heights, blocked and jump faces, slope offsets and
 * rotations blocks report for a given rotation. It also counts the vertices, triangles, UVs and
 * colours that chunk meshes get. Each test reloads the definitions through LoadShippedBlocks
 * before it reads Block.list. The helper rotated builds a block value with a chosen rotation, and
 * meshOf puts one such block into a fresh one-chunk world and builds its mesh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShapeTests : GameTest
{
	/// <summary>
	/// Sets the rotation byte after construction, so tests can name any rotation index directly.
	/// </summary>
	private static BlockValue rotated(int _type, byte _rotation)
	{
		BlockValue bv = new BlockValue(_type);
		bv.rotation = _rotation;
		return bv;
	}

	/// <summary>
	/// Checks a box by its min and max corners rather than by its center and size.
	/// </summary>
	private static void assertBox(Bounds _box, float _x1, float _y1, float _z1, float _x2, float _y2, float _z2)
	{
		Assert.Equal(new Vector3(_x1, _y1, _z1), _box.min);
		Assert.Equal(new Vector3(_x2, _y2, _z2), _box.max);
	}

	/// <summary>
	/// Each row is the block type, the turn direction, the starting rotation and the rotation that
	/// Rotate must return. Pairs such as type 14 going from 0 to 11 with left and from 11 to 0 with
	/// right check that the two directions undo each other.
	/// </summary>
	[Theory]
	[InlineData(14, true, 0, 11)]
	[InlineData(14, false, 11, 0)]
	[InlineData(15, true, 0, 7)]
	[InlineData(15, false, 7, 0)]
	[InlineData(16, true, 0, 12)]
	[InlineData(16, false, 12, 0)]
	[InlineData(17, false, 2, 4)]
	[InlineData(17, true, 4, 7)]
	[InlineData(17, false, 7, 4)]
	[InlineData(17, true, 9, 0)]
	[InlineData(18, false, 11, 0)]
	[InlineData(19, false, 13, 0)]
	[InlineData(20, false, 3, 0)]
	[InlineData(20, true, 0, 3)]
	public void ShapesRotateThroughTheirCycles(int _type, bool _left, int _from, int _to)
	{
		GameTest.LoadShippedBlocks();
		Assert.Equal(_to, Block.list[_type].shape.Rotate(_left, _from));
	}

	[Fact]
	public void BlocksHandTheirBoundsStepsAndBlockedFacesToTheirShapes()
	{
		GameTest.LoadShippedBlocks();
		Block plate = Block.list[14];
		// Rotation 0 lays the plate as a 0.125-high slab on the bottom of the cell, and rotation 4
		// stands it up against the low-z side.
		ShapeTests.assertBox(plate.GetBounds(ShapeTests.rotated(14, 0), Vector3.zero)[0], 0f, 0f, 0f, 1f, 0.125f, 1f);
		ShapeTests.assertBox(plate.GetBounds(ShapeTests.rotated(14, 4), Vector3.zero)[0], 0f, 0f, 0f, 1f, 1f, 0.125f);
		// Rotation 5 puts the plate against the low-x side, and the position argument shifts the
		// box by 2 along x, giving x from 2 to 2.125.
		ShapeTests.assertBox(plate.GetBounds(ShapeTests.rotated(14, 5), new Vector3(2f, 0f, 0f))[0], 2f, 0f, 0f, 2.125f, 1f, 1f);
		// The plate against the low-x side blocks only West, while rotation 9 blocks no face at
		// all.
		Assert.Equal(BlockFaceFlag.West, plate.GetBlockedFaces(ShapeTests.rotated(14, 5), 0f));
		Assert.Equal(BlockFaceFlag.None, plate.GetBlockedFaces(ShapeTests.rotated(14, 9), 0f));
		Assert.Equal(0.125f, plate.GetStepHeight(ShapeTests.rotated(14, 0), BlockFace.North));
		Block pole = Block.list[16];
		// Rotation 12 gives the pole a centred column 0.25 wide, from 0.375 to 0.625 on both x and
		// z.
		ShapeTests.assertBox(pole.GetBounds(ShapeTests.rotated(16, 12), Vector3.zero)[0], 0.375f, 0f, 0.375f, 0.625f, 1f, 0.625f);
		Assert.Equal(0f, Block.list[29].GetStepHeight(ShapeTests.rotated(29, 12), BlockFace.North));
		// The two slope offsets differ only in the sign of z, -0.5 or 0.5, chosen by the second
		// face argument.
		Assert.Equal(new Vector3(0.15f, 0f, -0.5f), pole.GetSlopeOffset(ShapeTests.rotated(16, 0), BlockFace.South, BlockFace.South, 0f));
		Assert.Equal(new Vector3(0.15f, 0f, 0.5f), pole.GetSlopeOffset(ShapeTests.rotated(16, 0), BlockFace.South, BlockFace.North, 0f));
		Assert.Equal(1f, pole.GetStepHeight(ShapeTests.rotated(16, 12), BlockFace.North));
		// At rotation 4 the pole gives a full step height toward West and none toward East, so the
		// result depends on the face asked.
		Assert.Equal(1f, pole.GetStepHeight(ShapeTests.rotated(16, 4), BlockFace.West));
		Assert.Equal(0f, pole.GetStepHeight(ShapeTests.rotated(16, 4), BlockFace.East));
		Assert.Equal(BlockFaceFlag.West | BlockFaceFlag.South, pole.shape.JumpFaces(ShapeTests.rotated(16, 0), 0f));
		ShapeTests.assertBox(Block.list[19].GetBounds(ShapeTests.rotated(19, 13), Vector3.zero)[0], 0.125f, 0.25f, 0.125f, 0.375f, 0.5f, 0.375f);
		Assert.Equal(new Vector3(0.4f, 0.2f, 0.5f), Block.list[19].shape.GetPreviewPosition());
		Block corner = Block.list[15];
		Assert.Equal(BlockFaceFlag.South | BlockFaceFlag.East, corner.shape.JumpFaces(ShapeTests.rotated(15, 4), 0f));
		Assert.Equal(BlockFaceFlag.All, corner.GetBlockedFaces(ShapeTests.rotated(15, 0), 0f));
		// The corner shape at rotation 0 reports two boxes, not one.
		Assert.Equal(2, corner.GetBounds(ShapeTests.rotated(15, 0), Vector3.zero).Count);
		Block ramp = Block.list[20];
		// At rotation 0 the ramp is made of two overlapping boxes running the full depth in z. One
		// is low and wide (0.7 by 0.3), the other tall and narrow (0.3 by 0.7).
		IList<Bounds> boxes = ramp.GetBounds(ShapeTests.rotated(20, 0), Vector3.zero);
		ShapeTests.assertBox(boxes[0], 0f, 0f, 0f, 0.7f, 0.3f, 1f);
		ShapeTests.assertBox(boxes[1], 0f, 0f, 0f, 0.3f, 0.7f, 1f);
		// Rotation 1 moves the tall box to the high-z side, and rotation 2 moves the low box to
		// start at x = 0.3, so each rotation puts the boxes on another side.
		boxes = ramp.GetBounds(ShapeTests.rotated(20, 1), Vector3.zero);
		ShapeTests.assertBox(boxes[1], 0f, 0f, 0.7f, 1f, 0.7f, 1f);
		boxes = ramp.GetBounds(ShapeTests.rotated(20, 2), Vector3.zero);
		ShapeTests.assertBox(boxes[0], 0.3f, 0f, 0f, 1f, 0.3f, 1f);
		// Toward South the step height is that of the low box, 0.3. Toward North it is the full 1.
		Assert.Equal(0.3f, ramp.GetStepHeight(ShapeTests.rotated(20, 0), BlockFace.South));
		Assert.Equal(1f, ramp.GetStepHeight(ShapeTests.rotated(20, 0), BlockFace.North));
		Assert.Equal(5, ((BlockShapeCube)ramp.shape).RotateY(false, ShapeTests.rotated(20, 5)).rotation);
		// Rotation 9 of type 18 turns forward (+z) into right (+x).
		Quaternion rotation = Block.list[18].shape.GetRotation(ShapeTests.rotated(18, 9));
		Assert.Equal(Vector3.right, rotation * Vector3.forward);
	}

	/// <summary>
	/// Only the block at (5, 10, 5) of chunk (0, 0) is set before meshing, and the first mesh is
	/// returned.
	/// </summary>
	private static ChunkMesh meshOf(int _type, byte _rotation)
	{
		World world = new World(null, 1);
		Chunk chunk = new Chunk(0, 0);
		world.ChunkCache.AddChunkSync(chunk);
		world.SetBlockRPC(new Vector3i(5, 10, 5), ShapeTests.rotated(_type, _rotation));
		chunk.BuildMeshes(world);
		return chunk.meshes[0];
	}

	[Fact]
	public void ChunkMeshesHoldWhatEachShapeDraws()
	{
		GameTest.LoadShippedBlocks();
		ChunkMesh pyramid = ShapeTests.meshOf(17, 0);
		Assert.Equal(16, pyramid.Vertices.Count);
		Assert.Equal(18, pyramid.Triangles.Count);
		// Vertex positions are in chunk coordinates, so vertex 2 lies at the middle of the cell at
		// (5, 10, 5).
		Assert.Equal(new Vector3(5.5f, 10.5f, 5.5f), pyramid.Vertices[2]);
		Assert.Equal(new Vector2(0.0625f, 0.125f), pyramid.Uvs[0]);
		Assert.Equal(Color.white, pyramid.Colors[0]);
		ChunkMesh ramp = ShapeTests.meshOf(20, 0);
		Assert.Equal(22, ramp.Vertices.Count);
		Assert.Equal(24, ramp.Triangles.Count);
		// For each of the ramp's four rotations, every vertex above y 10.5 must lie on one edge.
		// An entry with nonzero x gives the expected x, otherwise the expected z. For example,
		// rotation 0 wants x = 5 and rotation 1 wants z = 6.
		Vector3[] highEdges = new Vector3[] { new Vector3(5f, 0f, 0f), new Vector3(0f, 0f, 6f), new Vector3(6f, 0f, 0f), new Vector3(0f, 0f, 5f) };
		for (byte rotation = 0; rotation < 4; rotation++)
		{
			Vector3 edge = highEdges[rotation];
			Assert.All(ShapeTests.meshOf(20, rotation).Vertices.Where((Vector3 _v) => _v.y > 10.5f), (Vector3 _v) => Assert.Equal(edge.x + edge.z, (edge.x > 0f) ? _v.x : _v.z));
		}
		ChunkMesh corner = ShapeTests.meshOf(15, 0);
		Assert.Equal(48, corner.Vertices.Count);
		World world = GameTest.FlatWorld();
		Chunk chunk = world.ChunkCache.GetChunkSync(0, 0);
		chunk.BuildMeshes(world);
		// Stone up to y = 9 gives 2 × 256 faces for top and bottom plus 4 × 16 × 10 for the four
		// sides. That makes 1152 faces at six vertices each, so 6912 vertices.
		Assert.Equal((2 * 256 + 4 * 16 * 10) * 6, chunk.meshes[0].Vertices.Count);
	}
}

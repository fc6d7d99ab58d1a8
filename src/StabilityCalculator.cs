/*
 * Keeps a per-cell stability value from 0 to 15 in World2 up to date as blocks change. A solid,
 * non-liquid column resting on a cell at 15 becomes 15. Every other solid cell gets one less than
 * its strongest solid neighbour, so values drop by one per step away from grounded cells. Removal
 * clears the cells that drew their value from the changed cell, then re-floods from border cells
 * that kept a higher value. Placement either grounds a column or derives a value from the
 * neighbours and floods outward; both return every touched position, repeats included.
 */
using System.Collections.Generic;
using System.Linq;
internal class StabilityCalculator
{
	private World2 world;

	public StabilityCalculator(World2 _world)
	{
		world = _world;
	}

	/// <summary>
	/// Border cells at 1 or below are skipped, because flooding from them would offer only 0, which
	/// never raises a stored value.
	/// </summary>
	public IEnumerable<Vector3i> RecalculateAround(Vector3i _position)
	{
		int point_minus1_x = _position.x;
		int point_minus1_y = _position.y;
		int point_minus1_z = _position.z;
		var result = new List<Vector3i>();
		var borderPositions = new List<Vector3i>();
		ClearStability(point_minus1_x, point_minus1_y, point_minus1_z, borderPositions, result);
		IEnumerable<Vector3i> enumerable = borderPositions.Distinct();
		foreach (Vector3i borderPosition in enumerable)
		{
			int stability = world.GetStability(borderPosition.x, borderPosition.y, borderPosition.z);
			if (stability > 1)
			{
				PropagateStability(borderPosition.x, borderPosition.y, borderPosition.z, stability, result);
			}
		}
		return result;
	}

	public IEnumerable<Vector3i> UpdateOnBlockChange(Vector3i _pos, BlockValue _blockValue)
	{
		int x = _pos.x;
		int y = _pos.y;
		int z = _pos.z;
		var changedPositions = new List<Vector3i>();
		int stability = this.world.GetStability(x, y - 1, z);
		if (stability == 15)
		{
			int blockType;
			// Walks upward while the cell holds a block whose type does not have the IsLiquid flag,
			// so a stack placed on grounded support all becomes 15.
			for (blockType = this.world.GetBlock(x, y, z).type; blockType > 0 && !Block.list[blockType].blockMaterial.IsLiquid; blockType = this.world.GetBlock(x, y, z).type)
			{
				this.world.SetStability(x, y, z, 15);
				changedPositions.Add(new Vector3i(x, y, z));
				y++;
			}
			// Flooding runs from the top of the new column down, each call offering 14 to the
			// neighbours.
			for (int i = changedPositions.Count - 1; i >= 0; i--)
			{
				Vector3i position = changedPositions[i];
				this.PropagateStability(position.x, position.y, position.z, 15, changedPositions);
			}
		}
		else
		{
			// Example: a strongest neighbour at 9 gives this cell 8, and 7 is offered outward.
			// With all neighbours at 0, the cell is stored as 0 and the flood offers -2, which
			// changes nothing.
			int maxNeighbourStability = this.GetMaxNeighbourStability(_pos);
			int newStability = maxNeighbourStability - 1;
			this.world.SetStability(x, y, z, (byte)((newStability < 0) ? 0 : newStability));
			this.PropagateStability(x, y, z, newStability, changedPositions);
		}
		return changedPositions;
	}

	private int GetMaxNeighbourStability(Vector3i _position)
	{
		int maxStability = 0;
		Vector3i[] allDirections = Vector3i.AllDirections;
		foreach (Vector3i direction in allDirections)
		{
			Vector3i neighbour = _position + direction;
			int stability = this.world.GetStability(neighbour.x, neighbour.y, neighbour.z);
			if (stability > maxStability)
			{
				maxStability = stability;
			}
		}
		return maxStability;
	}

	/// <summary>
	/// Recursively zeroes cells whose value came from this one: a solid neighbour holding exactly
	/// one less, or the cell above at 15. Neighbours holding more are kept as borders to re-flood
	/// from. Example: clearing a cell at 7 clears neighbours at 6, records those at 7 or more, and
	/// leaves those at 5 or less alone.
	/// </summary>
	private void ClearStability(int _x, int _y, int _z, List<Vector3i> _borderPositions, List<Vector3i> _changedPositions)
	{
		_changedPositions.Add(new Vector3i(_x, _y, _z));
		int stability = this.world.GetStability(_x, _y, _z);
		// A value of 0 means the cell is already cleared, which stops the recursion on revisits.
		if (stability == 0)
		{
			return;
		}
		this.world.SetStability(_x, _y, _z, 0);
		Vector3i[] allDirections = Vector3i.AllDirections;
		foreach (Vector3i direction in allDirections)
		{
			Vector3i offset = direction;
			int nx = _x + offset.x;
			int ny = _y + offset.y;
			int nz = _z + offset.z;
			Vector3i neighbour = new Vector3i(nx, ny, nz);
			_changedPositions.Add(neighbour);
			int blockType = this.world.GetBlock(nx, ny, nz).type;
			if (blockType > 0 && !Block.list[blockType].blockMaterial.IsLiquid)
			{
				int expectedStability = stability - 1;
				int neighbourStability = this.world.GetStability(nx, ny, nz);
				// A grounded cell above loses its grounding together with the cell below it.
				if (neighbourStability == expectedStability || (direction.Equals(Vector3i.up) && neighbourStability == 15))
				{
					ClearStability(nx, ny, nz, _borderPositions, _changedPositions);
				}
				else if (neighbourStability > expectedStability)
				{
					_borderPositions.Add(neighbour);
				}
			}
		}
	}

	/// <summary>
	/// Offers _stability - 1 to each solid, non-liquid neighbour and recurses only where that
	/// raises the stored value. From 15, a chain reaches 1 fourteen cells away and stops, since 0
	/// never beats a stored value.
	/// </summary>
	private void PropagateStability(int _x, int _y, int _z, int _stability, List<Vector3i> _changedPositions)
	{
		Vector3i[] allDirections = Vector3i.AllDirections;
		foreach (Vector3i direction in allDirections)
		{
			Vector3i offset = direction;
			int nx = _x + offset.x;
			int ny = _y + offset.y;
			int nz = _z + offset.z;
			_changedPositions.Add(new Vector3i(nx, ny, nz));
			int blockType = this.world.GetBlock(nx, ny, nz).type;
			if (blockType > 0 && !Block.list[blockType].blockMaterial.IsLiquid)
			{
				int newStability = _stability - 1;
				int stability = this.world.GetStability(nx, ny, nz);
				if (stability < newStability)
				{
					this.world.SetStability(nx, ny, nz, (byte)newStability);
					this.PropagateStability(nx, ny, nz, newStability, _changedPositions);
				}
			}
		}
	}
}

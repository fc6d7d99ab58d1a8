using UnityEngine;

/// <summary>
/// A half-high block: the lower half of the cell, turned as its rotation says.
/// </summary>
public class BlockShapeHalf : BlockShapeRotatedAbstract
{
	protected override void createVertices()
	{
		this.vertices = new Vector3[]
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0.5f, 0f),
			new Vector3(1f, 0.5f, 0f),
			new Vector3(1f, 0f, 0f),
			new Vector3(0f, 0f, 1f),
			new Vector3(0f, 0.5f, 1f),
			new Vector3(1f, 0.5f, 1f),
			new Vector3(1f, 0f, 1f)
		};
	}
}

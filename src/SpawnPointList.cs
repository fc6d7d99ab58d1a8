using System.Collections.Generic;

/// <summary>
/// The places a player may spawn at.
/// </summary>
public class SpawnPointList
{
	private List<Vector3i> points = new List<Vector3i>();

	public void Set(Vector3i[] _points)
	{
		this.points = (_points != null) ? new List<Vector3i>(_points) : new List<Vector3i>();
	}

	public Vector3i[] GetCopy()
	{
		return this.points.ToArray();
	}
}

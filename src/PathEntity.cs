/// <summary>
/// A path found: its nodes from the start to the end.
/// </summary>
public class PathEntity
{
	public PathNode[] points;

	public PathEntity(PathNode[] _points)
	{
		this.points = _points;
	}
}

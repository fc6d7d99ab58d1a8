public class PathEntity
{
	public PathEntity(PathNode[] _points)
	{
	}
}

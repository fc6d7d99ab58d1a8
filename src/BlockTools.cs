using System;

public class BlockTools
{
	public static bool IsCubeBorderEmpty(World2 _world, Vector3i _pos, Vector3i _size)
	{
		throw new NotImplementedException("issue 5");
	}
}

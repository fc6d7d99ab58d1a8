public class BlockTools
{
	/// <summary>
	/// The sides and the top of the cube from pos with the size hold only air.
	/// </summary>
	public static bool IsCubeBorderEmpty(World2 _world, Vector3i _pos, Vector3i _size)
	{
		for (int x = 0; x < _size.x; x++)
		{
			for (int y = 0; y < _size.y; y++)
			{
				for (int z = 0; z < _size.z; z++)
				{
					bool border = x == 0 || z == 0 || x == _size.x - 1 || z == _size.z - 1 || y == _size.y - 1;
					if (border && _world.GetBlock(_pos.x + x, _pos.y + y, _pos.z + z).type != 0)
					{
						return false;
					}
				}
			}
		}
		return true;
	}
}

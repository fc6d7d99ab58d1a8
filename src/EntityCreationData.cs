using System;
using System.IO;

public class EntityCreationData
{
	public EntityCreationData()
	{
	}

	public void read(BinaryReader _br)
	{
		throw new NotImplementedException("issue 6");
	}

	public void write(BinaryWriter _bw)
	{
		throw new NotImplementedException("issue 6");
	}
}

using System;
using System.IO;

public class Equipment
{
	public static Equipment Read(BinaryReader _br)
	{
		throw new NotImplementedException("issue 6");
	}

	public void Write(BinaryWriter _bw)
	{
		throw new NotImplementedException("issue 6");
	}

	public void Apply(Equipment _eq)
	{
		throw new NotImplementedException("issue 6");
	}

	public Equipment CloneForSerialize()
	{
		throw new NotImplementedException("issue 6");
	}
}

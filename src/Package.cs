using System;
using System.IO;

public class Package
{
	public virtual PackageType GetPackageType()
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual void Read(BinaryReader _reader)
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual void Write(BinaryWriter _writer)
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual int GetEstimatedPackageSize()
	{
		throw new NotImplementedException("issue 6");
	}
}

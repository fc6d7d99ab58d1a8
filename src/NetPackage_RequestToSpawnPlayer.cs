/*
 * Carries a spawn request made of id, name, class name, skin texture and chunk view size. The
 * fields are read and written in the same order and passed unchanged to the callbacks'
 * RequestToSpawnPlayer.
 */
using System.IO;

public class NetPackage_RequestToSpawnPlayer : Package
{
	private int _clientId;
	private string _name;
	private string _className;
	private string _skinTexture;
	private int _chunkViewDim;

	public NetPackage_RequestToSpawnPlayer()
	{
	}

	public NetPackage_RequestToSpawnPlayer(int _clientId, string _name, string _className, string _skinTexture, int _chunkViewDim)
	{
		this._clientId = _clientId;
		this._name = _name;
		this._className = _className;
		this._skinTexture = _skinTexture;
		this._chunkViewDim = _chunkViewDim;
	}

	public override PackageType GetPackageType()
	{
		return PackageType.RequestToSpawnPlayer;
	}

	public override void Read(BinaryReader _reader)
	{
		this._clientId = _reader.ReadInt32();
		this._name = _reader.ReadString();
		this._className = _reader.ReadString();
		this._skinTexture = _reader.ReadString();
		// The view size travels as 16 bits, so values outside -32768..32767 come back wrapped; for
		// example, 40000 is written as a short and read back as -25536.
		this._chunkViewDim = _reader.ReadInt16();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this._clientId);
		_writer.Write(this._name);
		_writer.Write(this._className);
		_writer.Write(this._skinTexture);
		_writer.Write((short)this._chunkViewDim);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.RequestToSpawnPlayer(this._clientId, this._name, this._className, this._skinTexture, this._chunkViewDim);
	}
	
	public override int GetEstimatedPackageSize()
	{
		return 50;
	}
}

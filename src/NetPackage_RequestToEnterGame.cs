/*
 * Carries a client id and a name, and Process passes both to the callbacks' RequestToEnterGame.
 */
using System.IO;

public class NetPackage_RequestToEnterGame : Package
{
	private int _clientId;
	private string _name;

	public NetPackage_RequestToEnterGame()
	{
	}

	public NetPackage_RequestToEnterGame(int _clientId, string _name)
	{
		this._clientId = _clientId;
		this._name = _name;
	}

	public override PackageType GetPackageType()
	{
		return PackageType.RequestToEnterGame;
	}

	public override void Read(BinaryReader _reader)
	{
		// Fields are read in the order Write emits them: a 32-bit id, then a length-prefixed
		// string.
		this._clientId = _reader.ReadInt32();
		this._name = _reader.ReadString();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this._clientId);
		_writer.Write(this._name);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.RequestToEnterGame(this._clientId, this._name);
	}
	
	public override int GetEstimatedPackageSize()
	{
		return 20;
	}
}

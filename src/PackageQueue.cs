using System;
using System.Collections.Generic;
using System.IO;

public class PackageQueue
{
	public PackageQueue(int _clientId, int _channel, bool _bFlag)
	{
	}

	protected int channel;

	public int ClientId { get; set; }

	public bool isClosed;

	protected MemoryStream readerStream;

	protected Stream writerStream;

	public virtual void Read(byte[] _data)
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual bool IsConnected()
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual void Close()
	{
		throw new NotImplementedException("issue 6");
	}

	protected virtual void onWriterStreamFinished()
	{
		throw new NotImplementedException("issue 6");
	}

	protected virtual void onReaderStreamFinished()
	{
		throw new NotImplementedException("issue 6");
	}

	protected void thread_CommReader(object _stream)
	{
		throw new NotImplementedException("issue 6");
	}

	protected void thread_CommWriter(object _stream)
	{
		throw new NotImplementedException("issue 6");
	}

	public void Update()
	{
		throw new NotImplementedException("issue 6");
	}

	public List<Package> GetPackages()
	{
		throw new NotImplementedException("issue 6");
	}

	public void Send(Package _package)
	{
		throw new NotImplementedException("issue 6");
	}

	public void SendAll(List<Package> _packages)
	{
		throw new NotImplementedException("issue 6");
	}
}

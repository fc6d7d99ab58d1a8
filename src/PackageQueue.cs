/*
 * Close or any exception on either thread sets isClosed, and both loops stop on it. The two lists
 * and the reader stream are locked each time they are touched, so Send, SendAll and GetPackages
 * can run on another thread. Nothing leaves before the writer thread wakes, either on the signal
 * that Update or Close sets or after 100 ms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

/// <summary>
/// One channel of a connection. Send queues packages; the writer thread writes them to its stream,
/// each as its length and its bytes; the reader thread reads whole packages from its stream into
/// the received list, which GetPackages hands over once. A queue over a network stream reads that
/// stream; the others read what Read appends to their reader stream.
/// </summary>
public class PackageQueue
{
	/// <summary>
	/// The channel is used only in log messages.
	/// </summary>
	protected int channel;

	public bool isClosed;

	protected MemoryStream readerStream;

	protected Stream writerStream;

	private bool bNetworkStream;

	/// <summary>
	/// This is kept so that Close can close the stream. The reader's blocked read then throws and
	/// its loop ends.
	/// </summary>
	private Stream networkStream;

	private List<Package> toSend = new List<Package>();

	private List<Package> received = new List<Package>();

	private AutoResetEvent writeSignal = new AutoResetEvent(false);

	public PackageQueue(int _clientId, int _channel, bool _bFlag)
	{
		this.ClientId = _clientId;
		this.channel = _channel;
		this.bNetworkStream = _bFlag;
		this.readerStream = new MemoryStream();
	}

	public int ClientId { get; set; }

	/// <summary>
	/// The base does nothing with the bytes, so on a queue that does not use a network stream the
	/// reader loop only sleeps.
	/// </summary>
	public virtual void Read(byte[] _data)
	{
	}

	public virtual bool IsConnected()
	{
		return !this.isClosed;
	}

	public virtual void Close()
	{
		this.isClosed = true;
		// The writer wakes at once and sees isClosed instead of waiting out its 100 ms.
		this.writeSignal.Set();
		if (this.networkStream != null)
		{
			this.networkStream.Close();
		}
	}

	protected virtual void onWriterStreamFinished()
	{
	}

	protected virtual void onReaderStreamFinished()
	{
	}

	protected void thread_CommReader(object _stream)
	{
		try
		{
			if (this.bNetworkStream)
			{
				this.networkStream = (Stream)_stream;
				// The length prefix is decoded with BitConverter, the same way the writer encodes
				// it.
				byte[] length = new byte[4];
				while (!this.isClosed)
				{
					StreamUtils.ReadFully(this.networkStream, length);
					byte[] data = new byte[BitConverter.ToInt32(length, 0)];
					StreamUtils.ReadFully(this.networkStream, data);
					this.receive(data);
				}
				return;
			}
			while (!this.isClosed)
			{
				byte[] data = null;
				lock (this.readerStream)
				{
					long left = this.readerStream.Length - this.readerStream.Position;
					if (left >= 4)
					{
						BinaryReader reader = new BinaryReader(this.readerStream);
						int length = reader.ReadInt32();
						// Suppose 10 bytes are left and the prefix says 8. Then 10 - 4 = 6 is less
						// than 8, and the position goes back 4 bytes so the prefix is read again
						// once more data arrives.
						if (left - 4 >= length)
						{
							data = reader.ReadBytes(length);
						}
						else
						{
							this.readerStream.Position -= 4L;
						}
					}
					if (data != null)
					{
						this.onReaderStreamFinished();
					}
				}
				// The package is parsed outside the lock, so bytes can keep being appended while
				// it is.
				if (data != null)
				{
					this.receive(data);
				}
				else
				{
					Thread.Sleep(5);
				}
			}
		}
		catch (Exception ex)
		{
			// Errors that come after Close are not logged.
			if (!this.isClosed)
			{
				Log.Out(string.Format("Connection closed: client {0}, channel {1}: {2}", this.ClientId, this.channel, ex.Message));
			}
			this.isClosed = true;
		}
	}

	protected void thread_CommWriter(object _stream)
	{
		this.writerStream = (Stream)_stream;
		try
		{
			while (!this.isClosed)
			{
				// The writer wakes on the signal or after 100 ms, whichever comes first.
				this.writeSignal.WaitOne(100);
				List<Package> packages;
				lock (this.toSend)
				{
					// The batch is copied under the lock and written outside it, so a slow stream
					// does not block Send.
					packages = new List<Package>(this.toSend);
					this.toSend.Clear();
				}
				if (packages.Count == 0)
				{
					continue;
				}
				foreach (Package package in packages)
				{
					MemoryStream buffer = new MemoryStream(package.GetEstimatedPackageSize());
					package.Write(new BinaryWriter(buffer));
					this.writerStream.Write(BitConverter.GetBytes((int)buffer.Length), 0, 4);
					// GetBuffer can be longer than the data, so exactly Length bytes are written,
					// after the 4-byte length.
					this.writerStream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
				}
				this.writerStream.Flush();
				this.onWriterStreamFinished();
			}
		}
		catch (Exception ex)
		{
			if (!this.isClosed)
			{
				Log.Out(string.Format("Connection closed: client {0}, channel {1}: {2}", this.ClientId, this.channel, ex.Message));
			}
			this.isClosed = true;
		}
	}

	private void receive(byte[] _data)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(_data));
		// Package.Create throws on an unknown type byte. The calling thread's catch then closes
		// the queue.
		Package package = Package.Create((PackageType)reader.ReadByte());
		package.Read(reader);
		lock (this.received)
		{
			this.received.Add(package);
		}
	}

	/// <summary>
	/// The frame's work: the packages sent since the last frame go out now.
	/// </summary>
	public void Update()
	{
		this.writeSignal.Set();
	}

	public List<Package> GetPackages()
	{
		lock (this.received)
		{
			// Each package is returned by one call only.
			List<Package> packages = new List<Package>(this.received);
			this.received.Clear();
			return packages;
		}
	}

	public void Send(Package _package)
	{
		lock (this.toSend)
		{
			this.toSend.Add(_package);
		}
	}

	public void SendAll(List<Package> _packages)
	{
		lock (this.toSend)
		{
			this.toSend.AddRange(_packages);
		}
	}
}

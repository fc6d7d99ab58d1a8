/*
 * This is the server end of an RPC-carried connection to one NetworkPlayer. Unlike the client
 * side, the constructor starts the reader and writer threads at once, each over an empty 3 MiB
 * stream. Finished blocks go to that player through callRPC, which is scheduled through the
 * handler given at construction.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class ServerPackageQueue : BasePackageQueue
{
	private NetworkPlayer networkPlayer;

	public ServerPackageQueue(NetworkView _rpcNetworkView, int _clientId, int _channel, NetworkPlayer _networkPlayer, BasePackageQueue.AddSingleTaskHandler _addSingleTask) : base(_rpcNetworkView, _clientId, _channel, _addSingleTask)
	{
		this.networkPlayer = _networkPlayer;
		Thread readerThread = ThreadMaster.Create("thread_CommReader: cl=" + _clientId + ", ch=" + _channel, new ParameterizedThreadStart(this.mythread_CommReader));
		MemoryStream readerStream = new MemoryStream(new byte[3145728]);
		readerStream.SetLength(0L);
		readerThread.Start(readerStream);
		Thread writerThread = ThreadMaster.Create("thread_CommWriter: cl=" + _clientId + ", ch=" + _channel, new ParameterizedThreadStart(this.mythread_CommWriter));
		MemoryStream writerStream = new MemoryStream(new byte[3145728]);
		writerStream.SetLength(0L);
		writerThread.Start(writerStream);
	}

	protected void mythread_CommReader(object _stream)
	{
		this.thread_CommReader(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void mythread_CommWriter(object _stream)
	{
		this.thread_CommWriter(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void callRPC()
	{
		if (this.isClosed)
		{
			return;
		}
		// Channel 1 drains the whole queue. Other channels stop after the block that pushes the
		// running total past 3000 bytes, leaving the rest for the next callRPC, which is scheduled
		// again whenever a block is enqueued. With blocks of 2000, 1500 and 800 bytes, the first
		// two go out (3500 > 3000) and the 800-byte block waits. A single block over 3000 bytes is
		// still sent whole.
		int bytesSent = 0;
		lock (this.bufsToSend)
		{
			while (this.bufsToSend.Count > 0)
			{
				if (this.channel == 1)
				{
					this.rpcNetworkView.RPC("RPC_RawData_Ch1", this.networkPlayer, new object[]
					{
						this.ClientId,
						this.bufsToSend.Dequeue()
					});
				}
				else
				{
					byte[] buffer = this.bufsToSend.Dequeue();
					this.rpcNetworkView.RPC("RPC_RawData_Ch2", this.networkPlayer, new object[]
					{
						this.ClientId,
						buffer
					});
					bytesSent += buffer.Length;
					if (bytesSent > 3000)
					{
						break;
					}
				}
			}
		}
	}

	protected override void addToMainThread()
	{
		this.addSingleTask(new SingleTask(this.callRPC));
	}
}

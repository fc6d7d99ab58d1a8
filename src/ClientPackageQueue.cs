/*
 * This is the client end of an RPC-carried connection, sending each block to the server as a
 * NetworkView RPC with this client's id. IsConnected only starts the reader and writer threads
 * over fresh in-memory streams and reports true. Queued blocks are sent later by callRPC, which
 * addToMainThread hands to the handler given at construction.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class ClientPackageQueue : BasePackageQueue
{
	public ClientPackageQueue(NetworkView _rpcNetworkView, int _clientId, int _channel, BasePackageQueue.AddSingleTaskHandler _addSingleTask) : base(_rpcNetworkView, _clientId, _channel, _addSingleTask)
	{
	}

	public override bool IsConnected()
	{
		Thread readerThread = ThreadMaster.Create("thread_CommReader: Server", new ParameterizedThreadStart(this.mythread_CommReader));
		// Each stream gets a 3,145,728-byte (3 MiB) backing array, and SetLength(0) makes it start
		// empty while keeping that capacity.
		MemoryStream readerStream = new MemoryStream(new byte[3145728]);
		readerStream.SetLength(0L);
		readerThread.Start(readerStream);
		Thread writerThread = ThreadMaster.Create("thread_CommWriter: Server", new ParameterizedThreadStart(this.mythread_CommWriter));
		MemoryStream writerStream = new MemoryStream(new byte[3145728]);
		writerStream.SetLength(0L);
		writerThread.Start(writerStream);
		return true;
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
		Queue<byte[]> queue = this.bufsToSend;
		lock (queue)
		{
			// The whole queue is drained under its lock. Channel 1 uses the Ch1 RPC and any other
			// channel value uses the Ch2 RPC.
			while (this.bufsToSend.Count > 0)
			{
				if (this.channel == 1)
				{
					this.rpcNetworkView.RPC("RPC_RawData_Ch1", RPCMode.Server, new object[]
					{
						this.ClientId,
						this.bufsToSend.Dequeue()
					});
				}
				else
				{
					this.rpcNetworkView.RPC("RPC_RawData_Ch2", RPCMode.Server, new object[]
					{
						this.ClientId,
						this.bufsToSend.Dequeue()
					});
				}
			}
		}
	}

	protected override void addToMainThread()
	{
		this.addSingleTask(new SingleTask(this.callRPC));
	}

	public override void Close()
	{
		base.Close();
	}
}

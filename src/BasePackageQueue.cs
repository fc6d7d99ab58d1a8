/*
 * Connections that carry packet bytes over Unity NetworkView RPCs instead of sockets use this.
 * Read appends incoming blocks to the inherited readerStream. Each finished block in writerStream
 * is copied into bufsToSend, and the addToMainThread hook lets subclasses schedule sending it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BasePackageQueue : PackageQueue {
	public delegate void AddSingleTaskHandler(SingleTask _singleTask);

	protected NetworkView rpcNetworkView;
	public BasePackageQueue.AddSingleTaskHandler addSingleTask;
	public BasePackageQueue.AddSingleTaskHandler AddSingleTask { get { return this.addSingleTask; } set { this.addSingleTask = value; } }
	protected Queue<byte[]> bufsToSend = new  Queue<byte[]>();
	protected byte[] buffer = new byte[4096];

	public BasePackageQueue(NetworkView _rpcNetworkView, int _clientId, int _channel, BasePackageQueue.AddSingleTaskHandler _addSingleTask) : base(_clientId, _channel, false) {
		rpcNetworkView = _rpcNetworkView;
		addSingleTask = _addSingleTask;
	}

	public override void Read(byte[] _data) {
		if (this.isClosed) {
			return;
		}
		MemoryStream memoryStream = this.readerStream;
		lock (memoryStream) {
			// If every byte has been consumed, the stream is emptied first so it does not keep
			// growing. Otherwise new bytes go after the end and the position is restored, so
			// unread data stays in order.
			if (this.readerStream.Length == this.readerStream.Position) {
				this.readerStream.SetLength(0L);
			}
			long position = this.readerStream.Position;
			this.readerStream.Seek(0L, SeekOrigin.End);
			this.readerStream.Write(_data, 0, _data.Length);
			this.readerStream.Seek(position, SeekOrigin.Begin);
		}
	}

	protected virtual void addToMainThread() {
	}

	protected override void onWriterStreamFinished() {
		Queue<byte[]> queue = this.bufsToSend;
		lock (queue) {
			// ToArray copies the block before the stream is cleared. All three steps run under the
			// bufsToSend lock that callRPC also takes.
			this.bufsToSend.Enqueue(((MemoryStream)this.writerStream).ToArray());
			this.addToMainThread();
			this.writerStream.SetLength(0L);
		}
	}

	protected override void onReaderStreamFinished() {
		if (this.readerStream.Position == this.readerStream.Length) {
			this.readerStream.SetLength(0L);
		}
	}
}

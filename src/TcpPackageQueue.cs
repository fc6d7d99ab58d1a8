/*
 * This is the server end of one accepted TCP socket. Both threads start in the constructor, at
 * AboveNormal priority for channel 1 and Lowest for the others. The client id stays 0 until the
 * reader thread reads the handshake.
 */
using System.IO;
using System.Net.Sockets;
using System.Threading;

public class TcpPackageQueue : PackageQueue {

	public TcpPackageQueue(int _channel, NetServer _server, TcpClient _tcpClient) : base(0, _channel, true) {
		Thread readerThread = ThreadMaster.Create("thread_CommReader: " + _tcpClient.Client.RemoteEndPoint.ToString(), new ParameterizedThreadStart(this.mythread_CommReader));
		readerThread.Priority = ((this.channel == 1) ? ThreadPriority.AboveNormal : ThreadPriority.Lowest);
		readerThread.Start(_tcpClient.GetStream());
		Thread writerThread = ThreadMaster.Create("thread_CommWriter: " + _tcpClient.Client.RemoteEndPoint.ToString(), new ParameterizedThreadStart(mythread_CommWriter));
		writerThread.Priority = ((this.channel == 1) ? ThreadPriority.AboveNormal : ThreadPriority.Lowest);
		writerThread.Start(_tcpClient.GetStream());
	}

	protected void mythread_CommReader(object _stream) {
		Stream stream = (Stream)_stream;
		this.ClientId = ClientIdHandshake.Read(stream);
		// The queue registers with ConnectionManager under the received id and channel. If that is
		// refused, the stream is closed and this thread ends without reading packets, and the
		// writer thread is not stopped here.
		if (!SingletonMonoBehaviour<ConnectionManager>.Instance.SetNetConnection(this.ClientId, this.channel, this))
		{
			Log.Out("Closing connection with unknown client id: " + this.ClientId);
			stream.Close();
			ThreadMaster.Remove(Thread.CurrentThread.Name);
		}
		else
		{
			thread_CommReader(_stream);
			ThreadMaster.Remove(Thread.CurrentThread.Name);
		}
	}

	protected void mythread_CommWriter(object _stream) {
		thread_CommWriter(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}
}

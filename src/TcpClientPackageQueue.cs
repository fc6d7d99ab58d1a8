/*
 * This is the client side of a TCP connection. The constructor resolves the server name.
 * IsConnected opens the socket, sends the client id handshake and starts reader and writer threads
 * on the network stream, and Close shuts the stream and socket before the base close.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class TcpClientPackageQueue : PackageQueue
{
	protected TcpClient tcpClient;
	protected NetworkStream serverStream;
	protected string serverIp;
	protected int port;

	public TcpClientPackageQueue(string _server, int _port, int _clientId, int _channel) : base(_clientId, _channel, true) {
		this.serverIp = _server;
		this.port = _port;
		// The first DNS address replaces the given string. If lookup throws, the string is kept,
		// so it must parse as an IP address later or IsConnected fails.
		try {
			var ipHostInfo = Dns.GetHostAddresses(serverIp);
			if (ipHostInfo.Length > 0) {
				this.serverIp = ipHostInfo[0].ToString();
			}
		}
		catch(Exception ex) {
			Log.Warning("Dns.GetHostAddresses: " + ex.Message);
		}
	}

	public override bool IsConnected() {
		try {
			this.tcpClient = new TcpClient();
			this.tcpClient.Connect(new IPEndPoint(IPAddress.Parse(serverIp), this.port));
			this.serverStream = this.tcpClient.GetStream();
			// The handshake is flushed before the threads start, so it precedes all packet bytes,
			// and the server's reader thread reads it first.
			ClientIdHandshake.Write(this.serverStream, this.ClientId);
			this.serverStream.Flush();
			Thread readerThread = ThreadMaster.Create("thread_CommReader: " + this.tcpClient.Client.RemoteEndPoint.ToString(), new ParameterizedThreadStart(this.mythread_CommReader));
			readerThread.Start(this.tcpClient.GetStream());
			Thread writerThread = ThreadMaster.Create("thread_CommWriter: " + this.tcpClient.Client.RemoteEndPoint.ToString(), new ParameterizedThreadStart(this.mythread_CommWriter));
			writerThread.Start(this.tcpClient.GetStream());
			return true;
		}
		catch(Exception ex) {
			// Any failure in these steps, including a parse or connect error, is logged and
			// reported as false.
			Log.Error("Socket Exception when connecting to " + this.serverIp + "/" + this.port + ": " + ex.Message);
		}
		return false;
	}
	

	protected void mythread_CommReader(object _stream) {
		this.thread_CommReader(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	protected void mythread_CommWriter(object _stream) {
		this.thread_CommWriter(_stream);
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	public override void Close() {
		if (this.serverStream != null) {
			// Pending bytes are flushed and given 50 ms before the stream closes.
			this.serverStream.Flush();
			Thread.Sleep(50);
			this.serverStream.Close();
			this.serverStream = null;
		}

		if (this.tcpClient != null) {
			this.tcpClient.Close();
			this.tcpClient = null;
		}

		base.Close();
	}
}

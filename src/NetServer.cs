/*
 * Accepts TCP clients on two ports, one per channel, each served by its own listener thread
 * running the same accept loop. Port+1 feeds clientConnections with channel-1 TcpPackageQueues,
 * and port+2 feeds clientConnections2 with channel-2 ones. A ListenerContext tells each thread its
 * listener, list and factory. Disconnect raises stopNetwork and stops both listeners, which ends
 * the loops, and RemoveDisconnectedClients prunes closed queues from either list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class NetServer {
	
	private TcpListener listenerV4;
	private TcpListener listenerV6;

	private bool stopNetwork = false;
	private INetConnectionCallbacks netConnectionCallback;
   
    public readonly List<PackageQueue> clientConnections = new List<PackageQueue>();
	public readonly List<PackageQueue> clientConnections2 = new List<PackageQueue>();
    
	public NetServer(int _port, INetConnectionCallbacks _playerConnectedCallback) {
		netConnectionCallback = _playerConnectedCallback;
		// With _port 25000, channel 1 listens on 25001 and channel 2 on 25002, both on any local
		// IPv4 address.
		listenerV4 = new TcpListener(IPAddress.Any, _port + 1);
		listenerV6 = new TcpListener(IPAddress.Any, _port + 2);
		// An ObjectDisposedException that escapes the loop ends the thread silently.
		ParameterizedThreadStart listen = delegate(object _context) { try { mythread_ListenForClients(_context); } catch (ObjectDisposedException) { } };
		ThreadMaster.Create("thread_ListenForClients: ch1", listen).Start(new ListenerContext(listenerV4, clientConnections, (_server, _tcpClient) => new TcpPackageQueue(1, _server, _tcpClient)));
		ThreadMaster.Create("thread_ListenForClients: ch2", listen).Start(new ListenerContext(listenerV6, clientConnections2, (_server, _tcpClient) => new TcpPackageQueue(2, _server, _tcpClient)));
	}

	public INetConnectionCallbacks GetPlayerConnectedCallback() {
		return netConnectionCallback;
	}

	public void Disconnect()
	{
		// The flag is set before the listeners stop. When the blocked AcceptTcpClient then fails,
		// the loop logs the error, sees the flag and exits.
		stopNetwork = true;
		if (listenerV4 != null)
		{
			listenerV4.Stop();
		}
		if (listenerV6 != null)
		{
			listenerV6.Stop();
		}
		Thread.Sleep(50);
	}

	public void RemoveDisconnectedClients(List<PackageQueue> _connectionsList) {
		// Closed queues are gathered first and removed afterwards, because removing inside the
		// index loop would shift later entries past i. The extra list is created only if some
		// queue is closed.
		List<PackageQueue> list = null;
        for (int i = 0; i < _connectionsList.Count; i++) {
            if (_connectionsList[i].isClosed) {
                if (list == null) {
                    list = new List<PackageQueue>();
                }
				list.Add(_connectionsList[i]);
			}
		}
		if (list != null)
        {
            for (int j = 0; j < list.Count; j++)
            {
                _connectionsList.Remove(list[j]);
            }
		}
	}

	private void mythread_ListenForClients(object _param) {
		NetServer.ListenerContext context = (NetServer.ListenerContext)_param;
		TcpListener tcpListener = context.tcpListener;

		Log.Out("Started thread_ListenForClients on port " + ((IPEndPoint)tcpListener.LocalEndpoint).Port );

		tcpListener.Start();
		List<PackageQueue> list = context.clientConnections;

		while (!this.stopNetwork)
        {
			try
            {
				Thread.Sleep(10);
				var tcpClient = tcpListener.AcceptTcpClient();
				// The queue is built and added under the list's lock, so code locking the same
				// list sees each add complete.
				lock (list)
                {
					var item = context.createNetConnection(this, tcpClient);
					Log.Out("Added connetion " + item);
					list.Add(item);
				}
			}
			catch(Exception ex)
            {
				// A failed accept is logged and the loop goes on until stopNetwork is set.
				Log.Out("Error in thread_ListenForClients: " + ex.Message);
				Log.Out("Stack Trace: " + ex.StackTrace);
			}
		}

		Log.Out("Exited thread_ListenForClients on port " + ((IPEndPoint)tcpListener.LocalEndpoint).Port);
	}

	private delegate PackageQueue NetConnectionFactory(NetServer _server, TcpClient _tcpClient);

	private struct ListenerContext {
		public TcpListener tcpListener;
		public List<PackageQueue> clientConnections;
		public NetServer.NetConnectionFactory createNetConnection;

		public ListenerContext(TcpListener _tcpListener, List<PackageQueue> _clientConnections, NetServer.NetConnectionFactory _createNetConnection) {
			this.tcpListener = _tcpListener;
			this.clientConnections = _clientConnections;
			this.createNetConnection = _createNetConnection;
		}
	}
}

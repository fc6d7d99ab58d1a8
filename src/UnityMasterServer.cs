/*
 * Registers and lists games through Unity's MasterServer API. The constructor starts an
 * asynchronous web download of the master server address, which SetMasterServerIP stores in
 * MasterServerIP. RegisterGame waits frame by frame for that address, copies it into
 * MasterServer.ipAddress and registers the host, while GetGameServerList returns an empty list
 * until the address is known. Host lists arrive as events in UnityMasterServerGetDataMono, whose
 * coroutine fills the shared gameServerList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;

public class UnityMasterServer : MasterServerConnection
{
	public UnityMasterServer()
	{
		// Get real Master Server IP
		GetMasterServerIPFromWebserver();

		MasterServer.port = MasterServerConfig.LanServerDiscoveryPort;
	}

	/// <summary>
	/// An empty value means the address is not known yet, and Disconnect empties it again.
	/// </summary>
	private static string MasterServerIP = string.Empty;

	// Disconnect
	public override void Disconnect()
	{
		MasterServerIP = string.Empty;
		MasterServer.ClearHostList();
	}

	// Register game
	public override IEnumerator RegisterGame(GameServerInfo gameInfo)
	{
		// Wait for Master Server IP
		while(MasterServerIP != MasterServer.ipAddress)
		{
			// Once the address is known it is copied over and the next check passes; until then
			// the coroutine yields a frame and checks again.
			if (MasterServerIP.Length != 0)
				MasterServer.ipAddress = MasterServerIP;
			else
				yield return 0;
		}

		MasterServer.dedicatedServer = LocalGameInfo.GetValue(GameInfoBool.IsDedicated); // if is dedicated server
		MasterServer.updateRate = 30;

		// Register
		MasterServer.RegisterHost(
			LocalGameInfo.GetValue(GameInfoString.GameType), 
			LocalGameInfo.GetValue(GameInfoString.GameName).Length > 0 ? LocalGameInfo.GetValue(GameInfoString.GameName) : "unnamed",
			LocalGameInfo.ToString()
		);
	}

	// Get game info list
	public override List<GameServerInfo> GetGameServerList()
	{
		// Wait for Master Server
		if (MasterServerIP != MasterServer.ipAddress)
		{
			if (MasterServerIP.Length != 0)
				MasterServer.ipAddress = MasterServerIP;
			else
				return new List<GameServerInfo>();
		}

		// A request is sent only while the cached list is empty. Callers get the same list object,
		// which grows as hosts are processed.
		if (SingletonMonoBehaviour<UnityMasterServerGetDataMono>.Instance.gameServerList.Count == 0)
			MasterServer.RequestHostList("7DTD");

		return SingletonMonoBehaviour<UnityMasterServerGetDataMono>.Instance.gameServerList;
	}

	// MasterServer functions
	protected void GetMasterServerIPFromWebserver()
	{
		var client = new WebClient();
		client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(SetMasterServerIP);
		client.DownloadStringAsync(new Uri(MasterServerConfig.LanServerDiscoveryURL));
	}

	protected static void SetMasterServerIP(object sender, DownloadStringCompletedEventArgs e)
	{
		if(e.Cancelled || e.Error != null)
		{
			Log.Error("Unable to retrieve master server ip!\n" + e.Error.Message);
			return;
		}

		lock (UnityMasterServer.MasterServerIP)
		{
			UnityMasterServer.MasterServerIP = e.Result;
		}
	}

	public override void SetPlayerCount(int count)
	{
		LocalGameInfo.SetValue(GameInfoInt.CurrentPlayers, count);
	}
}

// singleton monobehaviour class
public class UnityMasterServerGetDataMono : SingletonMonoBehaviour<UnityMasterServerGetDataMono>
{
	private HostData[] hostData;
	public List<GameServerInfo> gameServerList = new List<GameServerInfo>();

	// Awake
	protected override void singletonAwake()
	{
		// The object survives scene loads, so the collected list is kept.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	// MasterServer HostList
	protected void OnMasterServerEvent(MasterServerEvent _event)
	{
		if(_event == MasterServerEvent.HostListReceived)
		{
			// Get Host list
			hostData = MasterServer.PollHostList();
			// Each host-list event polls the list and starts a coroutine over it.
			StartCoroutine(GetList());
		}
	}

	protected IEnumerator GetList()
	{
		for (int i = 0; i < hostData.Length; i++)
		{
			var data = hostData[i];
			// The comment holds the game info text that RegisterGame sent. IP (first address
			// only), player count, GUID and NAT flag are then overwritten from the host data.
			GameServerInfo gameInfo = new GameServerInfo(data.comment);

			// Get IP
			gameInfo.SetValue(GameInfoString.IP, data.ip[0]);

			// Set players count
			gameInfo.SetValue(GameInfoInt.CurrentPlayers, data.connectedPlayers);

			// Set guid
			gameInfo.SetValue(GameInfoString.GUID, data.guid);

			// Set UseNat
			gameInfo.SetValue(GameInfoBool.UseNAT, data.useNat);

			// Set CountryCode
			if (gameInfo.GetValue(GameInfoString.CountryCode) == string.Empty || gameInfo.GetValue(GameInfoString.CountryCode) == "0")
				gameInfo.SetValue(GameInfoString.CountryCode, "XX");

			// Set port
			if (gameInfo.GetValue(GameInfoBool.UseNAT))
				gameInfo.SetValue(GameInfoInt.Port, data.port);

			// Add gameinfo to list
			if(gameServerList.Where(server => server.GetValue(GameInfoString.IP) == gameInfo.GetValue(GameInfoString.IP) &&
			server.GetValue(GameInfoInt.Port) == gameInfo.GetValue(GameInfoInt.Port)).ToList().Count == 0)
				gameServerList.Add(gameInfo);

			// The port comes from the host data only for NAT hosts, otherwise from the comment. A
			// host whose IP and port are already listed is skipped, and the pause between hosts
			// makes the list fill over several frames.
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}

	// Get CountryCode
	protected string GetCountryCode(string ip)
	{
		return new WebClient().DownloadString("http://api.hostip.info/country.php?ip=" + ip);
	}
}

// Stand-in for ManagedSteam, the Steam wrapper (a sign-in and licence service; not Steam): the Steam
// client counts as running, with the local user's name and id from the settings STEAM_USER_NAME and
// STEAM_USER_ID. Like a licence server that always refuses, UserHasLicenseForApp never answers
// HasLicense, GetAuthSessionTicket gives handle 0 and BeginAuthSession never answers OK. Game
// servers, their key values, lobbies and their data, and rules queries work on what this process
// registered; a lobby list shows the public lobbies only. Written for this project from the game's
// calls.
using System;
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public delegate void ResultEvent<T>(T _value, bool _ioFailure);

	public class Steam
	{
		private static Steam instance = new Steam();

		public static Steam Instance
		{
			get { return Steam.instance; }
		}

		public AppID AppID { get; } = new AppID(0UL);

		public IUser User { get; } = new SteamUser();

		public IFriends Friends { get; } = new SteamFriends();

		public IMatchmaking Matchmaking { get; } = new SteamMatchmaking();

		public IMatchmakingServers MatchmakingServers { get; } = new SteamMatchmakingServers();

		internal static string UserName
		{
			get { return Environment.GetEnvironmentVariable("STEAM_USER_NAME") ?? "Player"; }
		}

		internal static ulong UserId
		{
			get
			{
				ulong id;
				return ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out id) ? id : 76561190000000001UL;
			}
		}
	}

	public class ServicesGameServer
	{
		public delegate void ExceptionDelegate(Exception _e);

		public static ServicesGameServer Instance { get; private set; }

		public IGameServer GameServer { get; private set; }

		public event ServicesGameServer.ExceptionDelegate ExceptionThrown;

		/// <summary>
		/// Every argument is ignored and nothing can fail here, and each call swaps in a fresh game
		/// server. The library instead hands these arguments to the Steamworks game server
		/// start-up, which can fail.
		/// </summary>
		public static ServicesGameServer Initialize(uint _ip, ushort _steamPort, ushort _gamePort, ushort _queryPort, ServerMode _serverMode, string _versionString)
		{
			ServicesGameServer.Instance = new ServicesGameServer { GameServer = new GameServer() };
			return ServicesGameServer.Instance;
		}
	}

	public interface IGameServer
	{
		bool InitGameServer(uint _ip, ushort _gamePort, ushort _queryPort, uint _flags, AppID _gameAppId, string _versionString);
		void SetProduct(string _product);
		void SetModDir(string _modDir);
		void SetDedicatedServer(bool _dedicated);
		void LogOnAnonymous();
		void LogOff();
		bool LoggedOn();
		SteamID GetSteamID();
		void SetMaxPlayerCount(int _playersMax);
		void SetServerName(string _serverName);
		void SetMapName(string _mapName);
		void SetPasswordProtected(bool _passwordProtected);
		void ClearAllKeyValues();
		void SetKeyValue(string _key, string _value);
		void SetGameTags(string _gameTags);
		void SetRegion(string _region);
		BeginAuthSessionResult BeginAuthSession(IntPtr _authTicket, int _authTicketSize, SteamID _steamID);
		void EndAuthSession(SteamID _steamID);
		uint GetPublicIP();
		void EnableHeartbeats(bool _active);
	}

	public interface IUser
	{
		bool IsLoggedOn();
		SteamID GetSteamID();
		AuthTicketHandle GetAuthSessionTicket(IntPtr _ticket, int _maxTicket, ref uint _ticketLength);
		UserHasLicenseForAppResult UserHasLicenseForApp(SteamID _steamID, AppID _appID);
		void AdvertiseGame(SteamID _steamIDGameServer, uint _serverIP, ushort _serverPort);
	}

	public interface IFriends
	{
		string GetFriendPersonaName(SteamID _steamIDFriend);
	}

	public interface IMatchmaking
	{
		event ResultEvent<LobbyCreated> LobbyCreatedResult;
		void CreateLobby(LobbyType _lobbyType, int _maxMembers);
		void LeaveLobby(SteamID _steamIDLobby);
		bool SetLobbyData(SteamID _steamIDLobby, string _key, string _value);
		bool DeleteLobbyData(SteamID _steamIDLobby, string _key);
		void SetLobbyGameServer(SteamID _steamIDLobby, uint _gameServerIP, ushort _gameServerPort, SteamID _steamIDGameServer);
		SteamID[] RequestLobbyList();
		string GetLobbyData(SteamID _steamIDLobby, string _key);
	}

	public interface IMatchmakingServers
	{
		ServerQueryHandle ServerRules(uint _ip, ushort _port, MatchmakingRulesResponse _requestServersResponse);
		ServerQueryHandle RequestInternetServerList(MatchmakingServerListResponse _response);
	}

	/// <summary>
	/// Receives the servers of a list request, one call a server, then the end of the list.
	/// </summary>
	public class MatchmakingServerListResponse
	{
		public virtual void ServerResponded(uint _ip, ushort _queryPort)
		{
		}

		public virtual void RefreshComplete()
		{
		}
	}

	/// <summary>
	/// Receives the rules of one server, one call a rule, then the end of the list or the failure.
	/// </summary>
	public class MatchmakingRulesResponse : IDisposable
	{
		public virtual void RulesResponded(string _rule, string _value)
		{
		}

		public virtual void RulesFailedToRespond()
		{
		}

		public virtual void RulesRefreshComplete()
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// What this process registered: game servers with their key values, and lobbies with their data.
	/// </summary>
	public static class Registry
	{
		public static readonly List<GameServer> Servers = new List<GameServer>();

		public static readonly Dictionary<ulong, Dictionary<string, string>> Lobbies = new Dictionary<ulong, Dictionary<string, string>>();

		/// <summary>
		/// The public lobbies, the only ones a lobby list shows.
		/// </summary>
		internal static readonly HashSet<ulong> PublicLobbies = new HashSet<ulong>();

		internal static ulong lastId = 90000000000000000UL;
	}

	public class GameServer : IGameServer
	{
		public readonly Dictionary<string, string> KeyValues = new Dictionary<string, string>();

		public uint Ip;

		public ushort GamePort;

		public ushort QueryPort;

		public bool Heartbeats;

		public string ServerName = string.Empty;

		public string Product;

		public string ModDir;

		public bool Dedicated;

		public int MaxPlayers;

		public string MapName;

		public bool PasswordProtected;

		public string GameTags;

		public string Region;

		private bool loggedOn;

		private SteamID steamId = SteamID.Invalid;

		/// <summary>
		/// Here Ip comes from GetPublicIP, the other arguments go unused and the result is always
		/// true, whereas the Steamworks call can return false.
		/// </summary>
		public bool InitGameServer(uint _ip, ushort _gamePort, ushort _queryPort, uint _flags, AppID _gameAppId, string _versionString)
		{
			this.Ip = this.GetPublicIP();
			this.GamePort = _gamePort;
			this.QueryPort = _queryPort;
			return true;
		}

		public void SetProduct(string _product)
		{
			this.Product = _product;
		}

		public void SetModDir(string _modDir)
		{
			this.ModDir = _modDir;
		}

		public void SetDedicatedServer(bool _dedicated)
		{
			this.Dedicated = _dedicated;
		}

		/// <summary>
		/// Logon is immediate here, with a new id on each call. Steam logs on in the background and
		/// reports it by callback, so there LoggedOn turns true only later.
		/// </summary>
		public void LogOnAnonymous()
		{
			this.steamId = new SteamID(++Registry.lastId);
			this.loggedOn = true;
			Registry.Servers.Remove(this);
			Registry.Servers.Add(this);
		}

		public void LogOff()
		{
			this.loggedOn = false;
			Registry.Servers.Remove(this);
		}

		public bool LoggedOn()
		{
			return this.loggedOn;
		}

		public SteamID GetSteamID()
		{
			return this.steamId;
		}

		public void SetMaxPlayerCount(int _playersMax)
		{
			this.MaxPlayers = _playersMax;
		}

		public void SetServerName(string _serverName)
		{
			this.ServerName = _serverName;
		}

		public void SetMapName(string _mapName)
		{
			this.MapName = _mapName;
		}

		public void SetPasswordProtected(bool _passwordProtected)
		{
			this.PasswordProtected = _passwordProtected;
		}

		public void ClearAllKeyValues()
		{
			this.KeyValues.Clear();
		}

		public void SetKeyValue(string _key, string _value)
		{
			this.KeyValues[_key] = _value;
		}

		public void SetGameTags(string _gameTags)
		{
			this.GameTags = _gameTags;
		}

		public void SetRegion(string _region)
		{
			this.Region = _region;
		}

		public BeginAuthSessionResult BeginAuthSession(IntPtr _authTicket, int _authTicketSize, SteamID _steamID)
		{
			return BeginAuthSessionResult.InvalidTicket;
		}

		public void EndAuthSession(SteamID _steamID)
		{
		}

		/// <summary>
		/// The address is fixed here, whereas Steam reports the address it sees for the server once
		/// it is logged on.
		/// </summary>
		public uint GetPublicIP()
		{
			return 0x7F000001u;
		}

		public void EnableHeartbeats(bool _active)
		{
			this.Heartbeats = _active;
		}
	}

	internal class SteamUser : IUser
	{
		/// <summary>
		/// The game server the user told its friends it plays on.
		/// </summary>
		public SteamID AdvertisedServer;

		public bool IsLoggedOn()
		{
			return true;
		}

		public SteamID GetSteamID()
		{
			return new SteamID(Steam.UserId);
		}

		public AuthTicketHandle GetAuthSessionTicket(IntPtr _ticket, int _maxTicket, ref uint _ticketLength)
		{
			_ticketLength = 0u;
			return new AuthTicketHandle(0u);
		}

		public UserHasLicenseForAppResult UserHasLicenseForApp(SteamID _steamID, AppID _appID)
		{
			return UserHasLicenseForAppResult.DoesNotHaveLicense;
		}

		public void AdvertiseGame(SteamID _steamIDGameServer, uint _serverIP, ushort _serverPort)
		{
			this.AdvertisedServer = _steamIDGameServer;
		}
	}

	internal class SteamFriends : IFriends
	{
		public string GetFriendPersonaName(SteamID _steamIDFriend)
		{
			return (_steamIDFriend.AsUInt64 == Steam.UserId) ? Steam.UserName : string.Empty;
		}
	}

	internal class SteamMatchmaking : IMatchmaking
	{
		public event ResultEvent<LobbyCreated> LobbyCreatedResult;

		/// <summary>
		/// Here the lobby is made and LobbyCreatedResult is raised within this call, always with
		/// OK, and the member limit is ignored. Steam answers later by callback and can fail.
		/// </summary>
		public void CreateLobby(LobbyType _lobbyType, int _maxMembers)
		{
			SteamID lobby = new SteamID(++Registry.lastId);
			Registry.Lobbies[lobby.AsUInt64] = new Dictionary<string, string>();
			if (_lobbyType == LobbyType.Public)
			{
				Registry.PublicLobbies.Add(lobby.AsUInt64);
			}
			if (this.LobbyCreatedResult != null)
			{
				this.LobbyCreatedResult(new LobbyCreated(Result.OK, lobby), false);
			}
		}

		public void LeaveLobby(SteamID _steamIDLobby)
		{
			Registry.Lobbies.Remove(_steamIDLobby.AsUInt64);
			Registry.PublicLobbies.Remove(_steamIDLobby.AsUInt64);
		}

		/// <summary>
		/// Here any caller may set lobby data, whereas Steam lets only the lobby owner do so.
		/// </summary>
		public bool SetLobbyData(SteamID _steamIDLobby, string _key, string _value)
		{
			Dictionary<string, string> data;
			if (!Registry.Lobbies.TryGetValue(_steamIDLobby.AsUInt64, out data))
			{
				return false;
			}
			data[_key] = _value;
			return true;
		}

		public bool DeleteLobbyData(SteamID _steamIDLobby, string _key)
		{
			Dictionary<string, string> data;
			return Registry.Lobbies.TryGetValue(_steamIDLobby.AsUInt64, out data) && data.Remove(_key);
		}

		public void SetLobbyGameServer(SteamID _steamIDLobby, uint _gameServerIP, ushort _gameServerPort, SteamID _steamIDGameServer)
		{
			this.SetLobbyData(_steamIDLobby, "__gameserverSteamID", _steamIDGameServer.AsUInt64.ToString());
		}

		/// <summary>
		/// The list returns at once and unfiltered here, whereas Steam answers a list request later
		/// by callback.
		/// </summary>
		public SteamID[] RequestLobbyList()
		{
			List<SteamID> lobbies = new List<SteamID>();
			foreach (ulong id in Registry.PublicLobbies)
			{
				lobbies.Add(new SteamID(id));
			}
			return lobbies.ToArray();
		}

		public string GetLobbyData(SteamID _steamIDLobby, string _key)
		{
			Dictionary<string, string> data;
			string value;
			return (Registry.Lobbies.TryGetValue(_steamIDLobby.AsUInt64, out data) && data.TryGetValue(_key, out value)) ? value : string.Empty;
		}
	}

	internal class SteamMatchmakingServers : IMatchmakingServers
	{
		/// <summary>
		/// Here the rules come back within this call, read from a copy of the key values. Steam
		/// queries the server over the network and answers later.
		/// </summary>
		public ServerQueryHandle ServerRules(uint _ip, ushort _port, MatchmakingRulesResponse _requestServersResponse)
		{
			GameServer server = Registry.Servers.Find((GameServer _s) => _s.Ip == _ip && _s.QueryPort == _port);
			if (server == null)
			{
				_requestServersResponse.RulesFailedToRespond();
				return new ServerQueryHandle();
			}
			foreach (KeyValuePair<string, string> rule in new Dictionary<string, string>(server.KeyValues))
			{
				_requestServersResponse.RulesResponded(rule.Key, rule.Value);
			}
			_requestServersResponse.RulesRefreshComplete();
			return new ServerQueryHandle();
		}

		/// <summary>
		/// The servers that send heartbeats, that is the public ones.
		/// </summary>
		public ServerQueryHandle RequestInternetServerList(MatchmakingServerListResponse _response)
		{
			foreach (GameServer server in Registry.Servers.ToArray())
			{
				if (server.Heartbeats)
				{
					_response.ServerResponded(server.Ip, server.QueryPort);
				}
			}
			_response.RefreshComplete();
			return new ServerQueryHandle();
		}
	}
}

namespace ManagedSteam.SteamTypes
{
	public struct SteamID : IEquatable<SteamID>
	{
		public static readonly SteamID Invalid = new SteamID(0UL);

		private readonly ulong value;

		public SteamID(ulong _value)
		{
			this.value = _value;
		}

		public ulong AsUInt64
		{
			get { return this.value; }
		}

		public bool Equals(SteamID _other)
		{
			return this.value == _other.value;
		}

		public override string ToString()
		{
			return this.value.ToString();
		}
	}

	public struct AuthTicketHandle
	{
		public AuthTicketHandle(uint _value)
		{
			this.AsUInt32 = _value;
		}

		public uint AsUInt32 { get; private set; }
	}

	public struct AppID
	{
		public AppID(ulong _value)
		{
			this.AsUInt64 = _value;
		}

		public ulong AsUInt64 { get; private set; }
	}

	public struct ServerQueryHandle
	{
	}

	public enum BeginAuthSessionResult
	{
		OK,
		InvalidTicket
	}

	public enum UserHasLicenseForAppResult
	{
		HasLicense,
		DoesNotHaveLicense
	}

	public enum ServerMode
	{
		Authentication,
		AuthenticationAndSecure
	}

	/// <summary>
	/// Steamworks also has friends-only and invisible lobby types and gives Public the value 2;
	/// here Public is 1.
	/// </summary>
	public enum LobbyType
	{
		Private,
		Public
	}

	public enum Result
	{
		OK = 1
	}
}

namespace ManagedSteam.CallbackStructures
{
	public struct LobbyCreated
	{
		public LobbyCreated(Result _result, SteamID _lobby)
		{
			this.Result = _result;
			this.SteamIDLobby = _lobby;
		}

		public Result Result { get; private set; }

		public SteamID SteamIDLobby { get; private set; }
	}
}

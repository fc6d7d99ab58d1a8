/*
 * Publishes the local game through Steam and keeps a list of servers that other hosts advertise.
 * Connect starts the Steam game-server services once. RegisterGame then initializes and logs on
 * the game server and starts SetConnInfo, which waits for logon, opens a lobby when not dedicated,
 * and records the server ID and public IP. SetLobbyInfo and SetGameServerInfo copy every GameInfo
 * field to the lobby and server key-values. The lobby-created callback and UpdateGameInfo repeat
 * that copy whenever the lobby or player count changes. Disconnect logs off, leaves lobbies and
 * resets both IDs to Invalid.
 */
using ManagedSteam;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

using CallbackStructures = ManagedSteam.CallbackStructures;
using SteamIDs = ManagedSteam.SteamTypes.SteamID;
using Types = ManagedSteam.SteamTypes;

public class SteamMasterServer : MasterServerConnection
{
    private IMatchmaking matchmaking;

    /// <summary>
    /// Servers collected for the browser. GetGameServerList returns this live list, and
    /// AddGameServer replaces equal entries in it.
    /// </summary>
    private List<GameServerInfo> gameServerList;

    private SevenDaysServerList serverList;

    /// <summary>
    /// Both IDs are compared with SteamIDs.Invalid to decide whether a lobby or a logged-on server
    /// exists. Disconnect resets both.
    /// </summary>
    private Types.SteamID lobbyID;
    private Types.SteamID serverID;

    /// <summary>
    /// Countdown in seconds used by SetConnInfo's logon wait.
    /// </summary>
    private float initDelay = 20f;

    public override bool Connect(MonoBehaviour _mono)
    {
        // Services are initialized only if no instance exists, so reconnecting reuses the first
        // instance. Initialize gets the ports Port+2, Port and Port+1, and a null result makes
        // Connect fail.
        if(ManagedSteam.ServicesGameServer.Instance == null)
        {
            Types.ServerMode mode;

            if(GamePrefs.GetBool(EnumGamePrefs.VACEnabled))
            {
                mode = Types.ServerMode.AuthenticationAndSecure;
            }
            else
            {
                mode = Types.ServerMode.Authentication;
            }

            if (
                ManagedSteam.ServicesGameServer.Initialize(
                     SteamMasterServer.ToInt(IPAddress.Any.ToString()),
                     (ushort)(this.LocalGameInfo.GetValue(GameInfoInt.Port) + 2),
                     (ushort)this.LocalGameInfo.GetValue(GameInfoInt.Port),
                     (ushort)(this.LocalGameInfo.GetValue(GameInfoInt.Port) + 1),
                     mode,
                     "Alpha 9.2")
                == null)
            {
                return false;
            }
        }

        // A handler is added on each Connect, and Disconnect removes one.
        ManagedSteam.ServicesGameServer.Instance.ExceptionThrown += ServicesExceptionHandler;
        this.gameServerList = new List<GameServerInfo>();
        this.serverList = new SevenDaysServerList(this);

        return base.Connect(_mono);
    }

    private void ServicesExceptionHandler(Exception e)
    {
        Log.Error(e.Message);
        Log.Error(e.StackTrace);
    }

    public override void Disconnect()
    {
        if (this.serverList != null)
        {
            this.serverList.Cleanup();
            this.serverList.Dispose();
        }

        if (ManagedSteam.ServicesGameServer.Instance != null)
        {
            ManagedSteam.ServicesGameServer.Instance.GameServer.EnableHeartbeats(false);

            ManagedSteam.ServicesGameServer.Instance.GameServer.LogOff();
            
            ManagedSteam.ServicesGameServer.Instance.ExceptionThrown -= ServicesExceptionHandler;
            // Removeing the ServerID
            this.serverID = SteamIDs.Invalid;
        }

        if (ManagedSteam.Steam.Instance != null)
        {
            // Undoes the subscription made in RegisterLobby.
            ManagedSteam.Steam.Instance.Matchmaking.LobbyCreatedResult -= Matchmaking_LobbyCreatedResult;

            if (!this.lobbyID.Equals(SteamIDs.Invalid))
            {
                // Removing your own lobby if you didn't already.
                ManagedSteam.Steam.Instance.Matchmaking.LeaveLobby(this.lobbyID);
                // Removing the LobbyID
                this.lobbyID = SteamIDs.Invalid;
            }

            // Removing our remote lobby, if we happen to be clients.
            if (!SingletonMonoBehaviour<SteamInterface>.Instance.remoteLobbyID.Equals(SteamIDs.Invalid))
            {
                ManagedSteam.Steam.Instance.Matchmaking.LeaveLobby(SingletonMonoBehaviour<SteamInterface>.Instance.remoteLobbyID);
                SingletonMonoBehaviour<SteamInterface>.Instance.remoteLobbyID = SteamIDs.Invalid;
            }
        }
    }

    public override List<GameServerInfo> GetGameServerList()
    {
        // A dedicated server gets a fresh empty list on each call and never polls.
        if (GamePrefs.GetBool(EnumGamePrefs.DedicatedServer))
        {
            // We are dedicated, no need to poll the lobbies.
            return new List<GameServerInfo>();
        }

        // A refresh starts only while the list is empty and no refresh is running. This call
        // returns the current list without waiting.
        if (this.serverList != null && this.gameServerList != null && this.gameServerList.Count == 0 &&  !this.serverList.isRefreshing)
        {
            // Force a refresh if no local game server is hosted.
            this.serverList.RefreshList();
        }

        return this.gameServerList;
    }

    public override IEnumerator RegisterGame(GameServerInfo gameInfo)
    {
        // The gameInfo argument is ignored; LocalGameInfo is what gets published. UpdateGameInfo
        // here reaches only a lobby or server ID that is already set, so new IDs get their data
        // from SetConnInfo and the lobby callback.
        this.RegisterGameServer();
        UpdateGameInfo();
        yield break;
    }

    public override void SetPlayerCount(int count)
    {
        // Stores the new count and republishes it at once.
        this.LocalGameInfo.SetValue(GameInfoInt.CurrentPlayers, count);
        this.UpdateGameInfo();
    }

    protected void RegisterLobby()
    {
        // Subscribed before CreateLobby so the creation result is caught.
        ManagedSteam.Steam.Instance.Matchmaking.LobbyCreatedResult += Matchmaking_LobbyCreatedResult;

        // The old ID is not reset here; it is replaced only if the new lobby is created
        // successfully.
        if (!this.lobbyID.Equals(SteamIDs.Invalid))
        {
            // Removing your own lobby if you didn't already.
            ManagedSteam.Steam.Instance.Matchmaking.LeaveLobby(this.lobbyID);
        }

        if (GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic))
        {
            // The lobby member limit is the game's MaxPlayers.
            ManagedSteam.Steam.Instance.Matchmaking.CreateLobby(Types.LobbyType.Public, this.LocalGameInfo.GetValue(GameInfoInt.MaxPlayers));
        }
        else
        {
            ManagedSteam.Steam.Instance.Matchmaking.CreateLobby(Types.LobbyType.Private, this.LocalGameInfo.GetValue(GameInfoInt.MaxPlayers));
        }
    }
    
    public static void BroadcastDedicated(GameServerInfo gameInfo)
    {
        // Does nothing when the Steam client is not running or gameInfo is null. Convert.ToUInt64
        // throws if the stored SteamID is not numeric.
        if (ManagedSteam.Steam.Instance != null && gameInfo != null)
        {
            ManagedSteam.Steam.Instance.User.AdvertiseGame(
                new Types.SteamID(Convert.ToUInt64(gameInfo.GetValue(GameInfoString.SteamID))),
                SteamMasterServer.ToInt(gameInfo.GetValue(GameInfoString.IP)),
                (ushort)gameInfo.GetValue(GameInfoInt.Port));
        }
    }

    protected void RegisterGameServer()
    {
        IGameServer gameServer = ManagedSteam.ServicesGameServer.Instance.GameServer;

        // If initialization fails, no metadata is set and SetConnInfo never runs.
        if (gameServer.InitGameServer(
            SteamMasterServer.ToInt(IPAddress.Any.ToString()),
            (ushort)this.LocalGameInfo.GetValue(GameInfoInt.Port),
            (ushort)(this.LocalGameInfo.GetValue(GameInfoInt.Port) + 1),
            0,
            new Types.AppID(251570),
            "Alpha 9.2"))
        {
            gameServer.SetDedicatedServer(GamePrefs.GetBool(EnumGamePrefs.DedicatedServer));
            gameServer.SetModDir("7DTD");
            gameServer.SetProduct("7 Days To Die");
            // Game tags carry the whole serialized LocalGameInfo, not separate tags.
            gameServer.SetGameTags(this.LocalGameInfo.ToString());
            gameServer.SetMapName(this.LocalGameInfo.GetValue(GameInfoString.LevelName));
            gameServer.SetMaxPlayerCount(this.LocalGameInfo.GetValue(GameInfoInt.MaxPlayers));
            gameServer.SetPasswordProtected(this.LocalGameInfo.GetValue(GameInfoBool.IsPasswordProtected));
            gameServer.SetRegion(this.LocalGameInfo.GetValue(GameInfoString.CountryCode));
            gameServer.SetServerName(this.LocalGameInfo.GetValue(GameInfoString.GameName));
            gameServer.SetKeyValue("gamedir", "7DTD");
            gameServer.LogOnAnonymous();

            if (GamePrefs.GetBool(EnumGamePrefs.ServerIsPublic))
            {
                // Heartbeats are on only for public servers, so a private server logs on without
                // them.
                gameServer.EnableHeartbeats(true);
            }

            // Logon finishes later, so the remaining setup runs in a coroutine that polls for it.
            mono.StartCoroutine(SetConnInfo());
        }
    }

    public IEnumerator SetConnInfo()
    {
        // Waits up to 20 seconds for logon on each call and continues even without it.
        this.initDelay = 20f;
        // Time.deltaTime is subtracted each frame until logon or 20 seconds. At 60 frames per
        // second that is about 1200 frames, and setup continues even if logon never happens.
        while (ManagedSteam.ServicesGameServer.Instance.GameServer.LoggedOn() == false && this.initDelay > 0)
        {
            this.initDelay -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Only a non-dedicated host with the Steam client running gets a lobby.
        if (ManagedSteam.Steam.Instance != null && !GamePrefs.GetBool(EnumGamePrefs.DedicatedServer))
        {
            RegisterLobby();
        }

        this.serverID = ManagedSteam.ServicesGameServer.Instance.GameServer.GetSteamID();
        this.LocalGameInfo.SetValue(GameInfoString.SteamID, ManagedSteam.ServicesGameServer.Instance.GameServer.GetSteamID().AsUInt64.ToString());
        // The public IP comes as a uint and is formatted with ToAddr so other code can read it
        // back with ToInt.
        this.LocalGameInfo.SetValue(GameInfoString.IP, ToAddr(ManagedSteam.ServicesGameServer.Instance.GameServer.GetPublicIP()));

        // Publishes all fields once the server ID and IP are known.
        SetGameServerInfo(this.serverID);
    }

    public void UpdateGameInfo()
    {
        if (ManagedSteam.Steam.Instance != null)
        {
            // Lobby data is republished only when a lobby exists and this is not a dedicated
            // server.
            if (!this.lobbyID.Equals(SteamIDs.Invalid) && !GamePrefs.GetBool(EnumGamePrefs.DedicatedServer))
            {
                ManagedSteam.Steam.Instance.Matchmaking.DeleteLobbyData(this.lobbyID, "gameInfo");
                ManagedSteam.Steam.Instance.Matchmaking.SetLobbyData(this.lobbyID, "gameinfo", this.LocalGameInfo.ToString());

                SetLobbyInfo(this.lobbyID);
            }
        }

        if (ManagedSteam.ServicesGameServer.Instance != null)
        {
            if (!this.serverID.Equals(SteamIDs.Invalid))
            {
                // Clearing first removes server keys before they are all written again.
                ManagedSteam.ServicesGameServer.Instance.GameServer.ClearAllKeyValues();
                // Set game details
                ManagedSteam.ServicesGameServer.Instance.GameServer.SetKeyValue("gameinfo", this.LocalGameInfo.ToString());

                this.SetGameServerInfo(ManagedSteam.ServicesGameServer.Instance.GameServer.GetSteamID());
            }
        }
    }

    protected void Matchmaking_LobbyCreatedResult(CallbackStructures.LobbyCreated value, bool ioFailure)
    {
        // A failed creation is ignored, and lobbyID keeps its previous value.
        if (value.Result == Types.Result.OK)
        {
            this.lobbyID = value.SteamIDLobby;

            // When the game server has not yet supplied a SteamID, the lobby ID fills that field.
            if (this.LocalGameInfo.GetValue(GameInfoString.SteamID) == string.Empty)
            {
                this.LocalGameInfo.SetValue(GameInfoString.SteamID, this.lobbyID.AsUInt64.ToString());
            }

            ManagedSteam.Steam.Instance.Matchmaking.SetLobbyData(value.SteamIDLobby, "gameinfo", this.LocalGameInfo.ToString());

            // The lobby is tied to the game server only when IsDedicated is set and a server ID
            // exists.
            if (this.LocalGameInfo.GetValue(GameInfoBool.IsDedicated) && !this.serverID.Equals(SteamIDs.Invalid))
            {
                ManagedSteam.Steam.Instance.Matchmaking.SetLobbyGameServer(
                    this.lobbyID,
                    SteamMasterServer.ToInt(this.LocalGameInfo.GetValue(GameInfoString.IP)),
                    (ushort)this.LocalGameInfo.GetValue(GameInfoInt.Port),
                    this.serverID);
            }

            this.SetLobbyInfo(this.lobbyID);
        }
    }

    protected void SetLobbyInfo(Types.SteamID lobbyID)
    {
        // Each enum member's name becomes a lobby key and its value is stored as text, for the
        // string, int and bool fields in turn. Each key is deleted before it is set.
        string[] names = Enum.GetNames(typeof(GameInfoString));
        foreach (string name in names)
        {
            ManagedSteam.Steam.Instance.Matchmaking.DeleteLobbyData(this.lobbyID, name);
            ManagedSteam.Steam.Instance.Matchmaking.SetLobbyData(
                lobbyID,
                name,
                this.LocalGameInfo.GetValue((GameInfoString)Enum.Parse(typeof(GameInfoString), name)));
        }

        string[] namesInt = Enum.GetNames(typeof(GameInfoInt));
        foreach (string name in namesInt)
        {
            ManagedSteam.Steam.Instance.Matchmaking.DeleteLobbyData(this.lobbyID, name);
            ManagedSteam.Steam.Instance.Matchmaking.SetLobbyData(
                lobbyID,
                name,
                this.LocalGameInfo.GetValue((GameInfoInt)Enum.Parse(typeof(GameInfoInt), name)).ToString());
        }

        string[] namesBool = Enum.GetNames(typeof(GameInfoBool));
        foreach (string name in namesBool)
        {
            ManagedSteam.Steam.Instance.Matchmaking.DeleteLobbyData(this.lobbyID, name);
            ManagedSteam.Steam.Instance.Matchmaking.SetLobbyData(
                lobbyID,
                name,
                this.LocalGameInfo.GetValue((GameInfoBool)Enum.Parse(typeof(GameInfoBool), name)).ToString());
        }
    }

    protected void SetGameServerInfo(Types.SteamID serverID)
    {
        // Same field-by-field copy as SetLobbyInfo, but into game-server key-values and with no
        // delete step.
        string[] namesString = Enum.GetNames(typeof(GameInfoString));
        foreach (string name in namesString)
        {
            ManagedSteam.ServicesGameServer.Instance.GameServer.SetKeyValue(
                name,
                this.LocalGameInfo.GetValue((GameInfoString)Enum.Parse(typeof(GameInfoString), name)));
        }

        string[] namesInt = Enum.GetNames(typeof(GameInfoInt));
        foreach (string name in namesInt)
        {
            ManagedSteam.ServicesGameServer.Instance.GameServer.SetKeyValue(
                name,
                this.LocalGameInfo.GetValue((GameInfoInt)Enum.Parse(typeof(GameInfoInt), name)).ToString());
        }

        string[] namesBool = Enum.GetNames(typeof(GameInfoBool));
        foreach (string name in namesBool)
        {
            ManagedSteam.ServicesGameServer.Instance.GameServer.SetKeyValue(
                name,
                this.LocalGameInfo.GetValue((GameInfoBool)Enum.Parse(typeof(GameInfoBool), name)).ToString());
        }
    }

    public static uint ToInt(string addr)
    {
        // For a.b.c.d, GetAddressBytes gives [a,b,c,d]. On a little-endian machine ToInt32 reads
        // them as d,c,b,a from the high byte down, and HostToNetworkOrder swaps them to a,b,c,d,
        // so the first octet ends up in the most significant byte.
        uint nbotoa = (uint)IPAddress.HostToNetworkOrder(BitConverter.ToInt32(IPAddress.Parse(addr).GetAddressBytes(), 0));
        return nbotoa;
    }

    public static string ToAddr(uint address)
    {
        // IPAddress(long) prints the value's low byte first on a little-endian machine, giving
        // d.c.b.a. Reversing the quads gives a.b.c.d again, the inverse of ToInt.
        string[] quads = new IPAddress(address).ToString().Split('.');
        string seq = quads[3] + "." + quads[2] + "." + quads[1] + "." + quads[0];
        return seq;
    }

    public override void AddGameServer(GameServerInfo gameInfo)
    {
        // An equal entry, as decided by GameServerInfo.Equals, is removed first, so each server
        // appears once and its latest info sits at the end.
        if(this.gameServerList != null && this.gameServerList.Contains(gameInfo)) {
            this.gameServerList.Remove(gameInfo);
        }

        if(this.gameServerList != null) {
            this.gameServerList.Add(gameInfo);
        }
    }

    public static IEnumerator SetUpNAT()
    {
        string nat_url = MasterServerConfig.NatFacilitatorURL;
        WWW www_nat = new WWW(nat_url);
        // Waits one frame at a time until the download is done.
        while (!www_nat.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        string[] split = www_nat.text.Split(':');
        // The response must split into exactly two parts on ':', host and port. Convert.ToInt32
        // throws on a non-numeric port, and any other shape leaves the NAT settings unchanged.
        if (split.Length == 2)
        {
            Network.natFacilitatorIP = split[0];
            Network.natFacilitatorPort = Convert.ToInt32(split[1]);
        }
        else
        {
            Log.Error("Could not retrieve NAT Server!");
        }
        www_nat.Dispose();
    }  
}

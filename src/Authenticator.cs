/*
 * Links Steam logins to player names and, when enabled, runs Easy Anti-Cheat alongside them. On a
 * client, LoginUserOnStartup reads the Steam identity and a session ticket into game prefs. On the
 * server, AuthenticateUser decodes a ticket, opens a Steam auth session and records a lowercase
 * name to SteamID pair in usersToIDs, which FreeUser and OnApplicationQuit later close.
 * OnStartAsServer must run before GenerateAntiCheatUserToken can register users; the anti-cheat
 * server's status updates are polled each Update and can trigger the kick delegate. On clients,
 * OnClientAllowed starts the anti-cheat runtime and hands it the user token.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class Authenticator : SingletonMonoBehaviour<Authenticator>
{
    // Set to the game's Easy Anti-Cheat id.
    private const int EasyAntiCheatGameId = 0;

    /// <summary>
    /// Keys are lowercased player names and values are boxed SteamID structs, cast back on every
    /// read; an entry is added only after BeginAuthSession returned OK.
    /// </summary>
    public Dictionary<string, object> usersToIDs = new Dictionary<string, object>();

    /// <summary>
    /// Fixed buffer the Steam ticket is written into; ticketLen receives the number of bytes
    /// actually used.
    /// </summary>
    private byte[] ticket = new byte[1024];

    private ManagedSteam.SteamTypes.AuthTicketHandle ticketHandle;

    private ManagedSteam.SteamTypes.BeginAuthSessionResult seesionResult;

    private uint ticketLen;

    private string playerName;

    /// <summary>
    /// Set by OnStartAsServer; while it is null, anti-cheat kick requests are only logged.
    /// </summary>
    private Authenticator.OnKickPlayerDelegate kickPlayerDelegate;

    private EasyAntiCheat.Client.Runtime easyAntiCheatRuntime;

    private EasyAntiCheat.Server.EasyAntiCheatServer easyAntiCheatServer;
    /// <summary>
    /// Holds the token between OnClientAllowed and OnLaunchCompleted, because the runtime receives
    /// it only after loading succeeds.
    /// </summary>
    private byte[] pendingUserToken;

    public Authenticator()
    {
    }

    protected override void singletonCreated()
    {
    }

    /// <summary>
    /// Callback given to Runtime.Initialize; on any status other than Success the pending token is
    /// never applied.
    /// </summary>
    private void OnLaunchCompleted(object sender, EasyAntiCheat.Client.LoadCompletedEventArgs args)
    {
        EasyAntiCheat.Client.LoadExitCode status = args.Status;
        
        if (status != EasyAntiCheat.Client.LoadExitCode.Success)
        {
            UnityEngine.MonoBehaviour.print(string.Format("OnLaunchCompleted() :: EAC LOAD FAILED! {0}", args.Status));
            return;
        }
        UnityEngine.MonoBehaviour.print(string.Format("OnLaunchCompleted() :: {0}", args.Message));
        this.easyAntiCheatRuntime.UserToken = this.pendingUserToken;
    }

    /// <summary>
    /// On the first call no runtime exists yet, so the token is parked and applied later in
    /// OnLaunchCompleted; later calls set it on the runtime directly.
    /// </summary>
    public void OnClientAllowed(byte[] _usertoken)
    {
        if (this.easyAntiCheatRuntime == null)
        {
            Log.Out("Initializing EAC");
            this.pendingUserToken = _usertoken;
            this.easyAntiCheatRuntime = EasyAntiCheat.Client.Runtime.Initialize(EasyAntiCheatGameId, new EventHandler<EasyAntiCheat.Client.LoadCompletedEventArgs>(this.OnLaunchCompleted), null);
            return;
        }
        Log.Out("EAC already initialized");
        this.easyAntiCheatRuntime.UserToken = _usertoken;
    }

    /// <summary>
    /// The kick delegate is stored even when the anti-cheat server is not started.
    /// </summary>
    public void OnStartAsServer(Authenticator.OnKickPlayerDelegate _kickPlayerDelegate)
    {
        this.kickPlayerDelegate = _kickPlayerDelegate;
        // Anti-cheat runs only when the VACEnabled game pref is on; otherwise easyAntiCheatServer
        // stays null and the other server-side anti-cheat calls do nothing.
        if (GamePrefs.GetBool(EnumGamePrefs.VACEnabled))
        {
            Log.Out("Starting EAC server");
            this.easyAntiCheatServer = new EasyAntiCheat.Server.EasyAntiCheatServer(EasyAntiCheatGameId, EasyAntiCheat.Server.ServerType.Monitor, new EasyAntiCheat.Server.ServerConfiguration(TimeSpan.FromSeconds(10), 512));
        }
    }

    /// <summary>
    /// Update is called before HandleUserUpdates so that queued status changes reach
    /// UserStatusHandler in the same frame.
    /// </summary>
    protected void Update()
    {
        if (this.easyAntiCheatServer != null)
        {
            this.easyAntiCheatServer.Update();
            this.easyAntiCheatServer.HandleUserUpdates(new EasyAntiCheat.Server.UserStatusHandler(this.UserStatusHandler));
        }
    }

    /// <summary>
    /// Without an anti-cheat server this returns a one-byte placeholder array, not null. With one,
    /// a fresh token is registered under the id from GetPlayerId, so an unauthenticated name is
    /// registered under the lowercased name itself.
    /// </summary>
    public byte[] GenerateAntiCheatUserToken(string _playerName)
    {
        byte[] numArray = new byte[1];
        if (this.easyAntiCheatServer != null)
        {
            numArray = EasyAntiCheat.Server.UserToken.Generate();
            this.easyAntiCheatServer.RegisterUser(this.GetPlayerId(_playerName), numArray);
        }
        return numArray;
    }

    /// <summary>
    /// Returns true while no client runtime has been created, so callers see anti-cheat as enabled
    /// before OnClientAllowed runs.
    /// </summary>
    public bool IsAntiCheatEnabled()
    {
        if (this.easyAntiCheatRuntime == null)
        {
            return true;
        }
        return this.easyAntiCheatRuntime.IsActive();
    }

    /// <summary>
    /// The GUID is matched against each stored SteamID's ToString(); if nothing matches, the kick
    /// delegate receives null as the player name.
    /// </summary>
    protected void UserStatusHandler(EasyAntiCheat.Server.UserStatusUpdate userStatus)
    {
        UnityEngine.Debug.Log(string.Format("EAC UserStatusHandler callback. Status: {0} GUID: {1} ReqKick: {2}", userStatus.Status, userStatus.GUID, userStatus.RequiresKick));
        if (userStatus.RequiresKick)
        {
            string gUID = userStatus.GUID;
            string lower = SingletonMonoBehaviour<Authenticator>.Instance.GetPlayerNameInLowerCase(gUID);
            UnityEngine.Debug.Log(string.Format("EAC kicks player {0}, status {1}", lower, userStatus.Status.ToString()));
            if (this.kickPlayerDelegate != null)
            {
                DateTime dateTime;
                // The ban expiry from the out parameter is passed along even when flag is false.
                bool flag = userStatus.IsBanned(out dateTime);
                this.kickPlayerDelegate(lower, flag, dateTime);
            }
        }
    }

    /// <summary>
    /// Every path invokes the callback exactly once, with name, success flag and message. A
    /// licensed user succeeds without a ticket; otherwise a ticket is requested, and success
    /// depends on a nonzero handle and the user being logged on.
    /// </summary>
    public void LoginUserOnStartup(LoginUserCallback _delegate)
    {
        if (ManagedSteam.Steam.Instance == null)
        {
            _delegate(string.Empty, false, "The steam client isn't running or no connection possible!");
            return;
        }
        // The persona name is fetched only on the first call and cached for later ones.
        if (this.playerName == null)
        {
            this.playerName = ManagedSteam.Steam.Instance.Friends.GetFriendPersonaName(ManagedSteam.Steam.Instance.User.GetSteamID());
        }
        if (this.playerName != null)
        {
            GamePrefs.Set(EnumGamePrefs.PlayerName, this.playerName);
        }
        GamePrefs.Set(EnumGamePrefs.PlayerId, ManagedSteam.Steam.Instance.User.GetSteamID().AsUInt64.ToString());
        if (ManagedSteam.Steam.Instance.User.UserHasLicenseForApp(ManagedSteam.Steam.Instance.User.GetSteamID(), ManagedSteam.Steam.Instance.AppID) == ManagedSteam.SteamTypes.UserHasLicenseForAppResult.HasLicense)
        {
            Log.Out("SteamAuth: user already is licensed");
            _delegate(this.playerName, true, string.Format("Steam logged in as {0} successfully.", this.playerName));
            return;
        }
        Log.Out("SteamAuth: not licensed yet. Getting ticket...");
        IntPtr intPtr = Marshal.UnsafeAddrOfPinnedArrayElement(this.ticket, 0);
        this.ticketHandle = ManagedSteam.Steam.Instance.User.GetAuthSessionTicket(intPtr, (int)this.ticket.Length, ref this.ticketLen);
        // The pref is written before the handle is checked, so it is set even when the ticket
        // request fails.
        GamePrefs.Set(EnumGamePrefs.PlayerToken, Convert.ToBase64String(this.ticket));
        if (this.ticketHandle.AsUInt32 == 0 || !ManagedSteam.Steam.Instance.User.IsLoggedOn())
        {
            _delegate(this.playerName, false, "Not logged in to steam or no steam license for this game found!");
            return;
        }
        _delegate(this.playerName, true, string.Format("Steam logged in as {0} successfully.", this.playerName));
    }

    protected void OnApplicationQuit()
    {
        // On a dedicated server, invalid stays SteamID.Invalid and every stored session is ended;
        // on a non-dedicated host the local user's own SteamID is skipped. The map is cleared only
        // when a game server exists.
        ManagedSteam.SteamTypes.SteamID invalid = ManagedSteam.SteamTypes.SteamID.Invalid;
        if (ManagedSteam.Steam.Instance != null && !GamePrefs.GetBool(EnumGamePrefs.DedicatedServer))
        {
            invalid = ManagedSteam.Steam.Instance.User.GetSteamID();
        }
        if (ManagedSteam.ServicesGameServer.Instance != null && ManagedSteam.ServicesGameServer.Instance.GameServer != null)
        {
            foreach (object value in this.usersToIDs.Values)
            {
                ManagedSteam.SteamTypes.SteamID steamID = (ManagedSteam.SteamTypes.SteamID)value;
                if (invalid.AsUInt64 == steamID.AsUInt64)
                {
                    continue;
                }
                ManagedSteam.ServicesGameServer.Instance.GameServer.EndAuthSession(steamID);
            }
            this.usersToIDs.Clear();
        }
    }

    /// <summary>
    /// The lookup ignores case because keys are stored lowercased; a null name is never
    /// authenticated.
    /// </summary>
    public bool IsAuthenticated(string _userName)
    {
        if (_userName == null)
        {
            return false;
        }
        return this.usersToIDs.ContainsKey(_userName.ToLower());
    }

    /// <summary>
    /// Checks run in order: already known, game server available, token is valid Base64, player id
    /// parses as ulong; each failure reports false through the callback. For example, _playerId
    /// "abc" fails TryParse, so the ticket is never passed to Steam.
    /// </summary>
    public void AuthenticateUser(string _userName, string _playerId, string _token, AuthenticateUserCallback _delegate)
    {
        if (this.IsAuthenticated(_userName))
        {
            Log.Out(string.Format(Localization.Get("msgServer13"), _userName));
            _delegate(_userName, true);
            return;
        }
        if (ManagedSteam.ServicesGameServer.Instance == null)
        {
            Log.Out("ServicesGameServer not initialzed!");
            _delegate(_userName, false);
            return;
        }
        byte[] numArray = null;
        try
        {
            numArray = Convert.FromBase64String(_token);
        }
        catch (FormatException formatException)
        {
            FormatException formatException1 = formatException;
            UnityEngine.Debug.LogWarning(string.Concat("Convert.FromBase64String: ", formatException1.Message));
            _delegate(_userName, false);
            return;
        }
        ulong num = (ulong)0;
        if (!ulong.TryParse(_playerId, out num))
        {
            _delegate(_userName, false);
            return;
        }
        ManagedSteam.SteamTypes.SteamID steamID = new ManagedSteam.SteamTypes.SteamID(num);
        IntPtr intPtr = Marshal.UnsafeAddrOfPinnedArrayElement(numArray, 0);
        ManagedSteam.SteamTypes.BeginAuthSessionResult beginAuthSessionResult = ManagedSteam.ServicesGameServer.Instance.GameServer.BeginAuthSession(intPtr, (int)numArray.Length, steamID);
        Log.Out(string.Concat(new object[] { "Authenticating player: ", _userName, " SteamId: ", steamID, " TicketLen: ", numArray.Length, " Result: ", beginAuthSessionResult }));
        // Only an OK result records the player; any other result reports failure and ends the
        // session for that SteamID.
        if (beginAuthSessionResult == ManagedSteam.SteamTypes.BeginAuthSessionResult.OK)
        {
            this.usersToIDs.Add(_userName.ToLower(), steamID);
            _delegate(_userName, true);
            return;
        }
        _delegate(_userName, false);
        ManagedSteam.ServicesGameServer.Instance.GameServer.EndAuthSession(steamID);
    }

    /// <summary>
    /// Resolves a name to an id string: a stored SteamID gives its decimal value, the local
    /// PlayerName gives the PlayerId pref, and anything else gives the lowercased name. A null name
    /// throws at ToLower.
    /// </summary>
    public string GetPlayerId(string _userName)
    {
        _userName = _userName.ToLower();
        if (this.usersToIDs.ContainsKey(_userName))
        {
            return "" + ((ManagedSteam.SteamTypes.SteamID)this.usersToIDs[_userName]).AsUInt64;
        }
        if (_userName.Equals(GamePrefs.GetString(EnumGamePrefs.PlayerName).ToLower()))
        {
            return GamePrefs.GetString(EnumGamePrefs.PlayerId);
        }
        return _userName;
    }

    /// <summary>
    /// Scans all entries linearly, comparing SteamID.ToString() with _playerId, and returns the
    /// first matching lowercase key or null.
    /// </summary>
    public string GetPlayerNameInLowerCase(string _playerId)
    {
        foreach (string key in this.usersToIDs.Keys)
        {
            ManagedSteam.SteamTypes.SteamID value = (ManagedSteam.SteamTypes.SteamID)this.usersToIDs[key];
            if (value.ToString().Equals(_playerId))
            {
                return key;
            }
        }
        return null;
    }

    /// <summary>
    /// The anti-cheat unregister runs before the map entry is removed, because GetPlayerId needs
    /// that entry to resolve the SteamID.
    /// </summary>
    public void FreeUser(string _playerName)
    {
        string lower = _playerName.ToLower();
        if (this.easyAntiCheatServer != null)
        {
            this.easyAntiCheatServer.UnregisterUser(this.GetPlayerId(_playerName));
        }
        if (this.usersToIDs.ContainsKey(lower))
        {
            Log.Out("Freeing user " + _playerName);
            ManagedSteam.ServicesGameServer.Instance.GameServer.EndAuthSession((ManagedSteam.SteamTypes.SteamID)this.usersToIDs[lower]);
            this.usersToIDs.Remove(lower);
        }
    }

    /// <summary>
    /// UserStatusHandler calls this with the lowercase name, the ban flag and the ban expiry.
    /// </summary>
    public delegate void OnKickPlayerDelegate(string _playerName, bool _isBanned, DateTime _banExpire);
}

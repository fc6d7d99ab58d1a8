/*
 * Keeps a list of favorite game servers that lives in the game preferences as one delimited
 * string. Connect reads that string and rebuilds the list through LoadData, which also asks each
 * server for its rules. RegisterGame, RemoveGame and Disconnect write the list back through
 * SaveData. AddGameServer swaps an entry for a newer one with the same IP and port but does not
 * save. Every method except RegisterGame assumes Connect has already created the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ManagedSteam;
using UnityEngine;

public class FavoriteServers : MasterServerConnection
{
    private List<GameServerInfo> favorites;
    
    private string loadedData;

    public override bool Connect(MonoBehaviour _mono)
    {
        // The list is rebuilt on every Connect, so entries from an earlier session come only from
        // the saved preference.
        favorites = new List<GameServerInfo>();

        try
        {
            loadedData = GamePrefs.GetString(EnumGamePrefs.FavoriteServersList);
        }
        catch (Exception e)
        {
            // If the preference cannot be read, it is cleared and loading starts from an empty
            // string, so LoadData returns at once and the list stays empty.
            Log.Error("Error retrieving favorites data.\n" + e.Message + "\n" + e.StackTrace);
            GamePrefs.Set(EnumGamePrefs.FavoriteServersList, string.Empty);
            loadedData = string.Empty;
        }
        
        LoadData();
        
        // Connect always reports success.
        return true;
    }

    public override void Disconnect()
    {
        // The list is saved before it is cleared; clearing first would overwrite the stored
        // favorites with an empty string.
        SaveData();
        favorites.Clear();
    }

    public override IEnumerator RegisterGame(GameServerInfo gameInfo)
    {
        if(favorites != null)
        {
            favorites.Add(gameInfo);
            SaveData();
        }

        yield return new WaitForEndOfFrame();
    }

    public void RemoveGame(GameServerInfo gameInfo)
    {
        // Unlike RegisterGame, this does not check for a null list, so it needs Connect to have
        // run.
        favorites.Remove(gameInfo);
        SaveData();
    }

    public override List<GameServerInfo> GetGameServerList()
    {
        // Returns the live list rather than a copy, so caller changes alter the favorites that
        // SaveData later writes.
        return favorites;
    }

    /// <summary>
    /// Load favorites data from GamePrefs.
    /// </summary>
    protected void LoadData()
    {
        if (loadedData.Length == 0) return;

        // Undocumented data format changed.  Older data was saved
        // with "`;`" as the separator.
        var separator = '`';
        // With no backtick, a whole string that parses as one valid server is treated as a single
        // entry and keeps the backtick separator; otherwise the older ';' format is assumed.
        if (!loadedData.Contains("`"))
        {
            GameServerInfo testInfo = new GameServerInfo(loadedData);
            if (!testInfo.IsValid)
            {
                separator = ';';
            }
        }

        // Remove trailing seperator.
        string[] servers = (loadedData[loadedData.Length - 1] == separator ? loadedData.Substring(0, loadedData.Length - 1) : loadedData).Split(separator);

        foreach (string serverInfo in servers)
        {
            GameServerInfo info = new GameServerInfo();
            info.BuildInfoFromString(serverInfo);
            favorites.Add(info);

            // Each loaded server also starts a rules query, so loading can block while host names
            // are looked up.
            UpdateGameInfo(info);
        }
    }

    /// <summary>
    /// Save favorites data to GamePrefs.
    /// </summary>
    protected void SaveData()
    {
        string data = string.Empty;

        // Every entry is followed by a backtick, which LoadData trims. An empty list saves an
        // empty string, and LoadData skips that.
        foreach (GameServerInfo info in favorites)
        {
            // Add the custom delimiter token.
            data += info.ToString() + '`';
        }

        GamePrefs.Set(EnumGamePrefs.FavoriteServersList, data);
    }
    
    public override void SetPlayerCount(int count)
    {
        // Nothing to do here
    }

    public override void AddGameServer(GameServerInfo gameInfo)
    {
        // Fetch old one via IP and Port and replace the info.
        GameServerInfo oldInfo =
            favorites.Where(gi => gi.GetValue(GameInfoString.IP).Equals(gameInfo.GetValue(GameInfoString.IP)) && 
                                  gi.GetValue(GameInfoInt.Port).Equals(gameInfo.GetValue(GameInfoInt.Port))).First();

        favorites.Remove(oldInfo);
        favorites.Add(gameInfo);
    }
    
    public void UpdateGameInfo(GameServerInfo _gameInfo)
    {
        IMatchmakingServers matchmakingServers = ManagedSteam.Steam.Instance.MatchmakingServers;

        SevenDaysServerRulesResponse response = new SevenDaysServerRulesResponse(this, _gameInfo);

        string strTestIP = _gameInfo.GetValue(GameInfoString.IP).Replace(".", string.Empty);
        long ipTest = 0;
        // Removing the dots from a dotted numeric address leaves only digits, which parse. A host
        // name does not parse and goes to the DNS branch.
        bool isIP = Int64.TryParse(strTestIP, out ipTest);

        if (isIP)
        {
            // The rules query goes to the game port plus one, the same second port
            // RegisterGameServer gives to InitGameServer.
            matchmakingServers.ServerRules(SteamMasterServer.ToInt(_gameInfo.GetValue(GameInfoString.IP)), (ushort)(_gameInfo.GetValue(GameInfoInt.Port) + 1), response);
        }
        else
        {
            // DNS lookup blocks the calling thread; only the first returned address is used, and
            // none, or a failed lookup, means no query.
            System.Net.IPHostEntry e;
            try
            {
                e = System.Net.Dns.GetHostEntry(_gameInfo.GetValue(GameInfoString.IP));
            }
            catch (System.Net.Sockets.SocketException)
            {
                return;
            }
            if (e.AddressList.Length > 0)
            {
                string sIP = e.AddressList[0].ToString();
                matchmakingServers.ServerRules(SteamMasterServer.ToInt(sIP), (ushort)(_gameInfo.GetValue(GameInfoInt.Port) + 1), response);
            }
        }
    }
}

using ManagedSteam.SteamTypes;
using UnityEngine;

public class SteamInterface : SingletonMonoBehaviour<SteamInterface>
{
	public SteamID remoteLobbyID;
}

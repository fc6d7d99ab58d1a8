using ManagedSteam.SteamTypes;

public class SteamInterface : SingletonMonoBehaviour<SteamInterface>
{
	public SteamID remoteLobbyID;
}

// Stand-in for AllocsFixes' log functions (an outside server mod; not that mod). It refers to the
// game's ConnectionManager, so the game's project compiles this file into its own assembly.
namespace AllocsFixes
{
	public class AllocsLogFunctions
	{
		public static void PlayerDisconnected(ConnectionManager _manager, int _clientId, bool _bShutdown)
		{
			Log.Out(string.Format("Player disconnected: clientId={0}, shutdown={1}", _clientId, _bShutdown));
		}
	}
}

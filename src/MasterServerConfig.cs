public class MasterServerConfig
{
	public static int LanServerDiscoveryPort;

	public static string LanServerDiscoveryURL;
}

using System;

/// <summary>
/// Where the server lists are found: settings, pointed at this machine unless set otherwise.
/// </summary>
public class MasterServerConfig
{
	public static int LanServerDiscoveryPort = int.Parse(Environment.GetEnvironmentVariable("MASTER_SERVER_PORT") ?? "23466");

	/// <summary>
	/// Answers the master server's address.
	/// </summary>
	public static string LanServerDiscoveryURL = Environment.GetEnvironmentVariable("MASTER_SERVER_URL") ?? "http://127.0.0.1:23465/masterserver";

	/// <summary>
	/// Answers the NAT facilitator as host:port.
	/// </summary>
	public static string NatFacilitatorURL = Environment.GetEnvironmentVariable("NAT_FACILITATOR_URL") ?? "http://127.0.0.1:23465/getnat";
}

using System.Collections.Generic;

public class NetPackage_ClientInfo : Package
{
	public NetPackage_ClientInfo(World _world, Dictionary<int, ClientInfo>.ValueCollection _clients, ConnectionManager _cm)
	{
	}
}

using System;
using System.IO;

public class ClientIdHandshake
{
	public static int md0001(Stream _stream)
	{
		throw new NotImplementedException("issue 6");
	}

	public static void Write(Stream _stream, int _clientId)
	{
		throw new NotImplementedException("issue 6");
	}
}

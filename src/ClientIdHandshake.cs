using System;
using System.IO;

/// <summary>
/// The first four bytes a client sends on a connection: its client id.
/// </summary>
public class ClientIdHandshake
{
	/// <summary>
	/// Reads the client id that Write wrote.
	/// </summary>
	public static int md0001(Stream _stream)
	{
		byte[] buffer = new byte[4];
		StreamUtils.ReadFully(_stream, buffer);
		return BitConverter.ToInt32(buffer, 0);
	}

	public static void Write(Stream _stream, int _clientId)
	{
		_stream.Write(BitConverter.GetBytes(_clientId), 0, 4);
	}
}

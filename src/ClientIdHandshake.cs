using System;
using System.IO;

/// <summary>
/// The first four bytes a client sends on a connection: its client id.
/// </summary>
public class ClientIdHandshake
{
	/// <summary>
	/// Reads the client id that Write wrote; -1, which no client has, when the connection ends
	/// before it.
	/// </summary>
	public static int Read(Stream _stream)
	{
		byte[] buffer = new byte[4];
		try
		{
			StreamUtils.ReadFully(_stream, buffer);
		}
		catch (IOException)
		{
			return -1;
		}
		return BitConverter.ToInt32(buffer, 0);
	}

	public static void Write(Stream _stream, int _clientId)
	{
		_stream.Write(BitConverter.GetBytes(_clientId), 0, 4);
	}
}

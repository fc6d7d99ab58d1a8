/*
 * ReadFully fills a buffer range or throws. The two Copy overloads move data through a
 * caller-supplied buffer of at least 128 bytes until the source ends or, for the second overload,
 * a byte count is used up.
 */
using System;
using System.IO;

public sealed class StreamUtils
{
	private StreamUtils() {}
	public static void ReadFully(Stream stream, byte[] buffer)
	{
		ReadFully(stream, buffer, 0, buffer.Length);
	}
	 
	public static void ReadFully(Stream stream, byte[] buffer,
		int offset, int count)
	{
		if (stream == null)
		{
			throw new ArgumentNullException("stream");
		}
		if (buffer == null)
		{
			throw new ArgumentNullException("buffer");
		}
		// Offset and count can't be negative, and shouldn't
		// go past the end of the buffer.
		if (offset < 0 || offset > buffer.Length)
		{
			throw new ArgumentOutOfRangeException("offset");
		}
		// offset+count must fit in the buffer, so offset 10 with count 5 passes on 15 bytes but
		// throws on 12.
		if (count < 0 || offset+count > buffer.Length)
		{
			throw new ArgumentOutOfRangeException("count");
		}
		// Read may return fewer bytes than asked, so the loop advances and retries. A 0 return
		// before count is met means the stream ended early.
		while (count > 0)
		{
			int read = stream.Read(buffer, offset, count);
			// Test for EOF
			if (read <= 0)
			{
				throw new EndOfStreamException();
			}
			offset += read;
			count -= read;
		}
	}

	public static void Copy(Stream source, Stream destination, byte[] buffer)
	{
		if(source == null)
		{
			throw new ArgumentNullException("source");
		}
		if(destination == null)
		{
			throw new ArgumentNullException("destination");
		}
		if(buffer == null)
		{
			throw new ArgumentNullException("buffer");
		}
		
		if(buffer.Length < 128)
		{
			throw new ArgumentException("Buffer is too small", "buffer");
		}

		bool copying = true;
		
		while(copying)
		{
			int bytesRead = source.Read(buffer, 0, buffer.Length);
			if(bytesRead > 0)
			{
				destination.Write(buffer, 0, bytesRead);
			}
			else
			{
				destination.Flush();
				copying = false;
			}
		}
	}

	public static void Copy(Stream source, Stream destination, int _length, byte[] buffer)
	{
		if(source == null)
		{
			throw new ArgumentNullException("source");
		}
		if(destination == null)
		{
			throw new ArgumentNullException("destination");
		}
		if(buffer == null)
		{
			throw new ArgumentNullException("buffer");
		}
		
		if(buffer.Length < 128)
		{
			throw new ArgumentException("Buffer is too small", "buffer");
		}

		bool copying = true;
		
		while(copying)
		{
			// Each read asks for at most the bytes still owed. With _length 300 and a 128-byte
			// buffer, the reads ask for 128, 128, 44 and then 0, and that 0-byte read returns 0,
			// which flushes and ends the loop. A source that ends sooner also ends it.
			int bytesRead = source.Read(buffer, 0, Math.Min(_length, buffer.Length));
			if(bytesRead > 0)
			{
				destination.Write(buffer, 0, bytesRead);
				_length -= bytesRead;
			}
			else
			{
				destination.Flush();
				copying = false;
			}
		}
	}
} 

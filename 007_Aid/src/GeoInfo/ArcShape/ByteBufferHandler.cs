/*
 * Reads and writes fixed-size values at a position in a byte array, moving the position on by the
 * value's width. Every method uses BitConverter's byte order except the two BigEndian methods,
 * which reverse the four bytes.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public static class ByteBufferHandler
	{
		public static double ReadDouble(byte[] buffer, ref int position)
		{
			int cursor = position;
			// The position is advanced before the read, so if BitConverter throws, the caller's
			// position has already moved.
			position += 8;
			return BitConverter.ToDouble(buffer, cursor);
		}

		public static int ReadInt32(byte[] buffer, ref int position)
		{
			int cursor = position;
			position += 4;
			return BitConverter.ToInt32(buffer, cursor);
		}

		public static short ReadInt16(byte[] buffer, ref int position)
		{
			int cursor = position;
			position += 2;
			return BitConverter.ToInt16(buffer, cursor);
		}

		public static byte ReadByte(byte[] buffer, ref int position)
		{
			return buffer[position++];
		}

		public static int ReadInt32ByBigEndian(byte[] buffer, ref int position)
		{
			// Reverses the bytes, so on a little-endian machine the result is the big-endian
			// reading of the four bytes.
			byte[] reverse = { buffer[position + 3], buffer[position + 2], buffer[position + 1], buffer[position + 0] };
			position += 4;
			return BitConverter.ToInt32(reverse, 0);
		}

		public static void WriteDouble(byte[] buffer, ref int position, double val)
		{
			// GetBytes allocates a temporary array that is then copied in; CopyTo throws if fewer
			// than 8 bytes remain.
			BitConverter.GetBytes(val).CopyTo(buffer, position);
			position += 8;
		}

		public static void WriteInt32(byte[] buffer, ref int position, int val)
		{
			BitConverter.GetBytes(val).CopyTo(buffer, position);
			position += 4;
		}

		public static void WriteInt16(byte[] buffer, ref int position, short val)
		{
			BitConverter.GetBytes(val).CopyTo(buffer, position);
			position += 2;
		}

		public static void WriteByte(byte[] buffer, ref int position, byte val)
		{
			buffer[position++] = val;
		}

		public static void WriteInt32ByBigEndian(byte[] buffer, ref int position, int val)
		{
			byte[] bytes = BitConverter.GetBytes(val);
			// Stores the least significant byte at position + 3, the mirror of
			// ReadInt32ByBigEndian.
			buffer[position + 3] = bytes[0];
			buffer[position + 2] = bytes[1];
			buffer[position + 1] = bytes[2];
			buffer[position + 0] = bytes[3];
			position += 4;
		}
	}
}

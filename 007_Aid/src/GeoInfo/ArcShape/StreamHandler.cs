/*
 * Reads and writes doubles, 32- and 16-bit integers and bytes on a stream in BitConverter's
 * machine byte order, plus 32-bit integers with their four bytes reversed. Every read fills one
 * static 8-byte buffer, and both reversed forms also share a static 4-byte buffer, so every caller
 * uses the same storage. Reads narrower than 8 bytes decode only the bytes just read, taken from
 * the start of that buffer.
 */
using System.IO;
using System;

namespace Aid.GeoInfo.ArcShape
{
	public static class StreamHandler
	{
		static byte[] m_CacheBuffer = new byte[8];
		static byte[] m_BigEndianCacheBuffer = new byte[4];

		public static double ReadDouble(Stream stream)
		{
			stream.Read(m_CacheBuffer, 0, 8);
			return BitConverter.ToDouble(m_CacheBuffer, 0);
		}

		public static int ReadInt32(Stream stream)
		{
			stream.Read(m_CacheBuffer, 0, 4);
			return BitConverter.ToInt32(m_CacheBuffer, 0);
		}

		public static short ReadInt16(Stream stream)
		{
			stream.Read(m_CacheBuffer, 0, 2);
			return BitConverter.ToInt16(m_CacheBuffer, 0);
		}

		public static byte ReadByte(Stream stream)
		{
			stream.Read(m_CacheBuffer, 0, 1);
			return m_CacheBuffer[0];
		}

		/// <summary>
		/// Reverses the four bytes before decoding; on a little-endian machine, stream bytes 00 00
		/// 01 00 give 256.
		/// </summary>
		public static int ReadInt32ByBigEndian(Stream stream)
		{
			stream.Read(m_CacheBuffer, 0, 4);
			m_BigEndianCacheBuffer[0] = m_CacheBuffer[3];
			m_BigEndianCacheBuffer[1] = m_CacheBuffer[2];
			m_BigEndianCacheBuffer[2] = m_CacheBuffer[1];
			m_BigEndianCacheBuffer[3] = m_CacheBuffer[0];
			return BitConverter.ToInt32(m_BigEndianCacheBuffer, 0);
		}

		public static void WriteDouble(Stream stream, double val)
		{
			byte[] bytes = BitConverter.GetBytes(val);
			stream.Write(bytes, 0, bytes.Length);
		}

		public static void WriteInt32(Stream stream, int val)
		{
			byte[] bytes = BitConverter.GetBytes(val);
			stream.Write(bytes, 0, bytes.Length);
		}

		public static void WriteInt16(Stream stream, short val)
		{
			byte[] bytes = BitConverter.GetBytes(val);
			stream.Write(bytes, 0, bytes.Length);
		}

		public static void WriteByte(Stream stream, byte val)
		{
			stream.WriteByte(val);
		}

		public static void WriteInt32ByBigEndian(Stream stream, int val)
		{
			byte[] bytes = BitConverter.GetBytes(val);
			m_BigEndianCacheBuffer[3] = bytes[0];
			m_BigEndianCacheBuffer[2] = bytes[1];
			m_BigEndianCacheBuffer[1] = bytes[2];
			m_BigEndianCacheBuffer[0] = bytes[3];
			stream.Write(m_BigEndianCacheBuffer, 0, 4);
		}
	}
}

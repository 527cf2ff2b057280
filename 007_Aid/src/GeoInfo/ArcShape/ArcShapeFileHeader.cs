/*
 * Holds the fields of a shapefile's 100-byte main header. FromBuffer reads the file code at offset
 * 0 and then jumps to offset 24. The length there is big-endian; the version, shape type and
 * bounding values that follow are little-endian. The bounds are spread over the Min and Max
 * points.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcShapeFileHeader
	{
		public const int HeaderSize = 100;

		/// <summary>
		/// Both points are created here, so FromBuffer can assign their coordinates directly; Max
		/// has no setter and always keeps this instance.
		/// </summary>
		private ArcPointZ m_Min = new ArcPointZ();
		private ArcPointZ m_Max = new ArcPointZ();

		#region プロパティ

		public int FileCode
		{
			get { return m_FileCode; }
			set { m_FileCode = value; }
		}
		private int m_FileCode;

		public int FileVersion
		{
			get { return m_FileVersion; }
			set { m_FileVersion = value; }
		}
		private int m_FileVersion;

		public ArcShapeType ShapeType
		{
			get { return m_ShapeType; }
			set { m_ShapeType = value; }
		}
		private ArcShapeType m_ShapeType;

		public ArcPointZ Max { get { return m_Max; } }

		public ArcPointZ Min
		{
			get { return m_Min; }
			set { m_Min = value; }
		}

		public long FileLength
		{
			get { return m_FileLength; }
			set { m_FileLength = value; }
		}
		private long m_FileLength;

		#endregion
		#region メソッド

		public static ArcShapeFileHeader FromBuffer(byte[] buffer)
		{
			ArcShapeFileHeader header = new ArcShapeFileHeader();
			var offset = 0;
			header.FileCode = ByteBufferHandler.ReadInt32ByBigEndian(buffer, ref offset);
			// Bytes 4 to 23 are skipped and not stored.
			offset = 24;
			// For example, a stored 1000 becomes FileLength 2000 bytes, which LoadShapesFrom uses
			// as the end of its record loop.
			header.FileLength = ByteBufferHandler.ReadInt32ByBigEndian(buffer, ref offset) * 2; // LengthはWord*2=byte
			header.FileVersion = ByteBufferHandler.ReadInt32(buffer, ref offset);
			header.ShapeType = (ArcShapeType)ByteBufferHandler.ReadInt32(buffer, ref offset);
			// The order on disk is X and Y min, X and Y max, Z min and max, then M min and max, so
			// the reads alternate between the two points.
			header.Min.X = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Min.Y = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Max.X = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Max.Y = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Min.Z = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Max.Z = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Min.M = ByteBufferHandler.ReadDouble(buffer, ref offset);
			header.Max.M = ByteBufferHandler.ReadDouble(buffer, ref offset);
			return header;
		}

		#endregion
	}
}

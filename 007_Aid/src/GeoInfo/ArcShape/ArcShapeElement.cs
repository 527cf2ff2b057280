/*
 * Holds a shape's geometry (a single point, XY bounds, a point list, part start indexes and part
 * types) together with the byte-level helpers that move it to and from a buffer. Subclasses supply
 * the point factories and the record readers and writers. The collection loader calls
 * CreateArcPointFromBuffer, so each subclass chooses the point type. The Z and M helpers cast Min,
 * Max and every point to ArcPointZ or ArcPointM, so a subclass must install those types before
 * calling them.
 */
using System;
using System.Collections.Generic;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public abstract class ArcShapeElement
	{
		/// <summary>
		/// Field widths in bytes: XYMinMaxSize is four doubles, and the Z and M ranges are two
		/// doubles each.
		/// </summary>
		protected const int IntegerSize = 4;
		protected const int DoubleSize = 8;
		protected const int XYMinMaxSize = 32;
		protected const int ZMinMaxSize = 16;
		protected const int MMinMaxSize = 16;
		protected const int PartIndexSize = 4;
		protected const int PartTypeSize = 4;

		/// <summary>
		/// Used by the single-point shapes; it is left null here, so each point shape constructor
		/// sets it.
		/// </summary>
		private ArcPoint m_Point;
		public ArcPoint Point
		{
			get { return m_Point; }
			set { m_Point = value; }

		}

		/// <summary>
		/// Defaults to a plain ArcPoint; subclasses with Z or M replace Min and Max before loading.
		/// </summary>
		private ArcPoint m_Min = new ArcPoint();
		public ArcPoint Min
		{
			get { return m_Min; }
			set { m_Min = value; }
		}

		private ArcPoint m_Max = new ArcPoint();
		public ArcPoint Max
		{
			get { return m_Max; }
			set { m_Max = value; }
		}

		/// <summary>
		/// Has a getter only, so callers can change the list's contents but not replace it; loads
		/// append to it rather than clearing it.
		/// </summary>
		private List<ArcPoint> m_PointCollection = new List<ArcPoint>();
		public List<ArcPoint> PointCollection
		{
			get { return m_PointCollection; }
		}

		/// <summary>
		/// The start index of each part within PointCollection, as read from the record.
		/// </summary>
		private List<int> m_PartIndexCollection = new List<int>();
		public List<int> PartIndexCollection
		{
			get { return m_PartIndexCollection; }
		}

		/// <summary>
		/// Part type codes, filled by LoadPartTypeCollectionFromBuffer.
		/// </summary>
		private List<ArcMultiPatchPartType> m_PartTypeCollection = new List<ArcMultiPatchPartType>();

		public abstract ArcPoint CreateArcPoint();
		protected abstract ArcPoint CreateArcPointFromBuffer(byte[] buffer, int bufferCursor);

		protected abstract void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength);
		protected abstract void SaveToBuffer(byte[] buffer, int bufferCursor, int contentsLength);

		/// <summary>
		/// Both count readers take the cursor by value, so the caller's position is not advanced.
		/// </summary>
		protected int LoadNumOfPoints(byte[] buffer, int bufferCursor)
		{
			return ByteBufferHandler.ReadInt32(buffer, ref bufferCursor);
		}

		protected int LoadNumOfParts(byte[] buffer, int bufferCursor)
		{
			return ByteBufferHandler.ReadInt32(buffer, ref bufferCursor);
		}

		/// <summary>
		/// Reads four doubles in the order min X, min Y, max X, max Y, 32 bytes in all.
		/// </summary>
		protected virtual void LoadXYMinMaxFromBuffer(byte[] buffer, int bufferCursor, ArcPoint min, ArcPoint max)
		{
			min.X = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
			min.Y = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
			max.X = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
			max.Y = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
		}

		protected virtual void LoadMMinMaxFromBuffer(byte[] buffer, int bufferCursor, ArcPointM min, ArcPointM max)
		{
			min.M = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
			max.M = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
		}

		protected virtual void LoadZMinMaxFromBuffer(byte[] buffer, int bufferCursor, ArcPointZ min, ArcPointZ max)
		{
			min.Z = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
			max.Z = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
		}

		/// <summary>
		/// Steps 16 bytes per point because the point list holds only X and Y; Z and M are read
		/// later from their own blocks. The factory receives each offset, so the subclass decides
		/// which object is built.
		/// </summary>
		protected void LoadArcPointCollectionFromBuffer(byte[] buffer, int bufferCursor, int numOfPoints)
		{
			for (int i = 0; i < numOfPoints; i++)
			{
				ArcPoint pt = this.CreateArcPointFromBuffer(buffer, bufferCursor);
				this.m_PointCollection.Add(pt);
				bufferCursor += ArcShapeElement.DoubleSize * 2;
			}
		}

		protected void LoadPartIndexCollectionFromBuffer(byte[] buffer, int bufferCursor, int numOfParts)
		{
			// Setting Capacity below Count throws, so this fails if the list already holds more
			// entries than numOfParts.
			this.m_PartIndexCollection.Capacity = numOfParts;

			for (int i = 0; i < numOfParts; i++)
			{
				int val = ByteBufferHandler.ReadInt32(buffer, ref bufferCursor);
				this.m_PartIndexCollection.Add(val);
			}
		}

		protected void LoadPartTypeCollectionFromBuffer(byte[] buffer, int bufferCursor, int numOfParts)
		{
			this.m_PartTypeCollection.Capacity = numOfParts;

			for (int i = 0; i < numOfParts; i++)
			{
				// The raw integer is cast to the enum without checking that it names a defined
				// member.
				var val = (ArcMultiPatchPartType)ByteBufferHandler.ReadInt32(buffer, ref bufferCursor);
				this.m_PartTypeCollection.Add(val);
			}
		}

		/// <summary>
		/// Reads the 16-byte M range into Min and Max, then one 8-byte M per point in list order.
		/// It indexes PointCollection, so the list must already hold at least numOfPoints entries.
		/// </summary>
		protected void LoadMMinMaxAndMCollectionFromBuffer(byte[] buffer, int bufferCursor, int numOfPoints)
		{
			LoadMMinMaxFromBuffer(buffer, bufferCursor, (ArcPointM)this.m_Min, (ArcPointM)this.m_Max);
			bufferCursor += ArcShapeElement.MMinMaxSize;

			for (int i = 0; i < numOfPoints; i++)
			{
				((ArcPointM)this.m_PointCollection[i]).LoadMFromBuffer(buffer, bufferCursor);
				bufferCursor += ArcShapeElement.DoubleSize;
			}
		}

		/// <summary>
		/// Same pattern for Z: the 16-byte Z range first, then one 8-byte Z per point, with Min,
		/// Max and each point cast to ArcPointZ.
		/// </summary>
		protected void LoadZMinMaxAndZCollectionFromBuffer(byte[] buffer, int bufferCursor, int numOfPoints)
		{
			LoadZMinMaxFromBuffer(buffer, bufferCursor, (ArcPointZ)this.m_Min, (ArcPointZ)this.m_Max);
			bufferCursor += ArcShapeElement.ZMinMaxSize;

			for (int i = 0; i < numOfPoints; i++)
			{
				((ArcPointZ)this.m_PointCollection[i]).LoadZFromBuffer(buffer, bufferCursor);
				bufferCursor += ArcShapeElement.DoubleSize;
			}
		}

		protected void SaveNumOfPoints(byte[] buffer, int bufferCursor)
		{
			// Writes the list's current Count, not a stored header value.
			ByteBufferHandler.WriteInt32(buffer, ref bufferCursor, this.m_PointCollection.Count);
		}

		protected void SaveNumOfParts(byte[] buffer, int bufferCursor, int numOfParts)
		{
			ByteBufferHandler.WriteInt32(buffer, ref bufferCursor, numOfParts);
		}

		protected virtual void SaveXYMinMaxToBuffer(byte[] buffer, int bufferCursor, ArcPoint min, ArcPoint max)
		{
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, min.X);
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, min.Y);
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, max.X);
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, max.Y);
		}

		protected virtual void SaveMMinMaxToBuffer(byte[] buffer, int bufferCursor, ArcPointM min, ArcPointM max)
		{
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, min.M);
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, max.M);
		}

		protected virtual void SaveZMinMaxToBuffer(byte[] buffer, int bufferCursor, ArcPointZ min, ArcPointZ max)
		{
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, min.Z);
			ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, max.Z);
		}

		/// <summary>
		/// Writes 16 bytes per point in list order, the inverse of
		/// LoadArcPointCollectionFromBuffer.
		/// </summary>
		protected void SaveArcPointCollectionToBuffer(byte[] buffer, int bufferCursor)
		{
			foreach (ArcPoint item in this.m_PointCollection)
			{
				item.SaveXYToBuffer(buffer, bufferCursor);
				bufferCursor += ArcShapeElement.DoubleSize * 2;
			}
		}

		protected void SavePartIndexCollectionToBuffer(byte[] buffer, int bufferCursor, int numOfParts)
		{
			// Writes every stored index, 4 bytes each, in list order.
			foreach (int item in this.m_PartIndexCollection)
			{
				ByteBufferHandler.WriteInt32(buffer, ref bufferCursor, item);
			}
		}

		protected void SavePartTypeCollectionToBuffer(byte[] buffer, int bufferCursor, int numOfParts)
		{
			foreach (ArcMultiPatchPartType item in this.m_PartTypeCollection)
			{
				var val = (int) item;
				ByteBufferHandler.WriteInt32(buffer, ref bufferCursor, val);
			}
		}

		protected void SaveMMinMaxAndMCollectionToBuffer(byte[] buffer, int bufferCursor, int numOfPoints)
		{
			// Uses the same layout as the M loader, the range and then one M per point, so every
			// point must be an ArcPointM.
			SaveMMinMaxToBuffer(buffer, bufferCursor, (ArcPointM)this.m_Min, (ArcPointM)this.m_Max);
			bufferCursor += ArcShapeElement.MMinMaxSize;

			foreach (ArcPoint item in this.m_PointCollection)
			{
				((ArcPointM)item).SaveMToBuffer(buffer, bufferCursor);
				bufferCursor += ArcShapeElement.DoubleSize;
			}
		}

		protected void SaveZMinMaxAndZCollectionToBuffer(byte[] buffer, int bufferCursor, int numOfPoints)
		{
			// Mirrors the Z loader: the range, then one Z per point, which requires ArcPointZ
			// bounds and points.
			SaveZMinMaxToBuffer(buffer, bufferCursor, (ArcPointZ)this.m_Min, (ArcPointZ)this.m_Max);
			bufferCursor += ArcShapeElement.ZMinMaxSize;

			foreach (ArcPoint item in this.m_PointCollection)
			{
				((ArcPointZ)item).SaveZToBuffer(buffer, bufferCursor);
				bufferCursor += ArcShapeElement.DoubleSize;
			}
		}
	}
}

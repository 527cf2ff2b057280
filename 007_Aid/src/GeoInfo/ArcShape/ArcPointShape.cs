/*
 * Reads and writes one XY point that follows a 4-byte integer at the start of the record.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPointShape : ArcShapeElement
	{
		protected const int HeaderSize = IntegerSize;

		public ArcPointShape()
		{
			this.Point = new ArcPoint();
		}

		public ArcPointShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Point = new ArcPoint();
			this.LoadFromBuffer(buffer, bufferCursor, contentsLength);
		}

		public override ArcPoint CreateArcPoint()
		{
			return new ArcPoint();
		}

		protected override ArcPoint CreateArcPointFromBuffer(byte[] buffer, int bufferCursor)
		{
			ArcPoint item = new ArcPoint();
			item.LoadXYFromBuffer(buffer, bufferCursor);
			return item;
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			if (contentsLength < ArcPointShape.HeaderSize)
				return;

			// Load skips the leading integer without reading it, and X and Y need 4 + 16 = 20
			// bytes.
			bufferCursor += ArcPointShape.HeaderSize;
			if (ArcPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2 > contentsLength)
				return;

			this.Point.LoadXYFromBuffer(buffer, bufferCursor);
		}

		protected override void SaveToBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			if (contentsLength < ArcPointShape.HeaderSize)
				return;

			// Writes the Point type code, and the ref argument moves bufferCursor on by 4 so X and
			// Y land right after it. The Z and M point shapes inherit this writer, so they also
			// write the Point code.
			ByteBufferHandler.WriteInt32(buffer, ref bufferCursor, (int)ArcShapeType.Point);

			if (ArcPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2 > contentsLength)
				return;

			this.Point.SaveXYToBuffer(buffer, bufferCursor);
		}
	}
}

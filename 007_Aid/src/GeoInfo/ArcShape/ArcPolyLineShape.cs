/*
 * Reads a record of parts and XY points. The bounds are at 4, the part count at 36 and the point
 * count at 40; the part start indexes follow from 44, then 16-byte XY pairs. Saving is inherited
 * from the multipoint writer.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPolyLineShape : ArcMultiPointShape
	{
		protected const int HeaderSize = 44;
		protected const int NumOfPartsPosition = 36;
		protected const int NumOfPointsPosition = 40;

		public ArcPolyLineShape()
		{
		}

		public ArcPolyLineShape(byte[] buffer, int bufferCursor, int contentsLength)
			: base(buffer, bufferCursor, contentsLength)
		{
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			if (contentsLength < HeaderSize)
				return;

			this.LoadXYMinMaxFromBuffer(buffer, bufferCursor + ArcShapeElement.IntegerSize, this.Min, this.Max);

			int numOfParts = this.LoadNumOfParts(buffer, bufferCursor + NumOfPartsPosition);
			// 44 - 4 = 40, which is the point-count slot.
			int numOfPoints = this.LoadNumOfPoints(buffer, bufferCursor + HeaderSize - ArcShapeElement.IntegerSize);

			if (numOfParts <= 0 || numOfPoints <= 0)
				return;

			// With 2 parts and 3 points, 44 + 8 + 48 = 100 bytes are needed, and the points start
			// at 52.
			long dataLength = (long)HeaderSize + (long)ArcShapeElement.IntegerSize * numOfParts + (long)ArcShapeElement.DoubleSize * 2 * numOfPoints;
			if (dataLength > contentsLength)
				return;

			int cursor = bufferCursor + HeaderSize;
			this.LoadPartIndexCollectionFromBuffer(buffer, cursor, numOfParts);

			int position = cursor + ArcShapeElement.PartIndexSize * numOfParts;
			this.LoadArcPointCollectionFromBuffer(buffer, position, numOfPoints);
		}
	}
}

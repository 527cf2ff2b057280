/*
 * Reads and writes a set of XY points with a bounding box. The XY range sits at offset 4, the
 * point count at 36, and the points follow at 16 bytes each from 40. Subclasses replace the point
 * factories and extend LoadFromBuffer to read the Z or M blocks that follow the points.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcMultiPointShape : ArcShapeElement
	{
		protected const int HeaderSize = 40;
		protected const int XYMinMaxPosition = 4;
		protected const int NumOfPointsPosition = 36;

		public ArcMultiPointShape()
		{
			this.Min = new ArcPoint();
			this.Max = new ArcPoint();
		}

		public ArcMultiPointShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Min = new ArcPoint();
			this.Max = new ArcPoint();
			// LoadFromBuffer is virtual, so a derived constructor that chains here runs the
			// derived reader.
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
			// If the record is too short for the header, nothing is read and Min and Max keep
			// their defaults.
			if (contentsLength < ArcMultiPointShape.HeaderSize)
				return;

			this.LoadXYMinMaxFromBuffer(buffer, bufferCursor + ArcShapeElement.IntegerSize, this.Min, this.Max);

			int numOfPoints = this.LoadNumOfPoints(buffer, bufferCursor + ArcMultiPointShape.NumOfPointsPosition);
			if (numOfPoints <= 0)
				return;

			// With 3 points, 40 + 48 = 88 bytes are needed; long keeps a huge count from wrapping.
			long dataLength = (long)ArcMultiPointShape.HeaderSize + (long)ArcShapeElement.DoubleSize * 2 * numOfPoints;
			if (dataLength > contentsLength)
				return;

			int position = bufferCursor + ArcMultiPointShape.HeaderSize;
			this.LoadArcPointCollectionFromBuffer(buffer, position, numOfPoints);
		}

		protected override void SaveToBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			if (contentsLength < ArcMultiPointShape.HeaderSize)
				return;

			// Writes the range, then the count taken from PointCollection, then the XY pairs; the
			// first 4 bytes of the record are left as they were.
			this.SaveXYMinMaxToBuffer(buffer, bufferCursor + ArcShapeElement.IntegerSize, this.Min, this.Max);

			this.SaveNumOfPoints(buffer, bufferCursor + ArcMultiPointShape.NumOfPointsPosition);

			int cursor = bufferCursor + ArcMultiPointShape.HeaderSize;
			this.SaveArcPointCollectionToBuffer(buffer, cursor);
		}
	}
}

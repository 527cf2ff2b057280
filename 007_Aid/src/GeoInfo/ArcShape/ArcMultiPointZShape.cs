/*
 * Extends the multipoint reader with a Z block after the XY points and an optional M block after
 * that, using ArcPointZ for Min, Max and each point.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcMultiPointZShape : ArcMultiPointShape
	{
		public ArcMultiPointZShape()
		{
			this.Min = new ArcPointZ();
			this.Max = new ArcPointZ();
		}

		public ArcMultiPointZShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Min = new ArcPointZ();
			this.Max = new ArcPointZ();
			this.LoadFromBuffer(buffer, bufferCursor, contentsLength);
		}

		public override ArcPoint CreateArcPoint()
		{
			return new ArcPointZ();
		}

		protected override ArcPoint CreateArcPointFromBuffer(byte[] buffer, int bufferCursor)
		{
			ArcPointZ item = new ArcPointZ();
			// The points hold X and Y only; Z and the optional M come from their own blocks.
			item.LoadXYFromBuffer(buffer, bufferCursor);
			return item;
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			base.LoadFromBuffer(buffer, bufferCursor, contentsLength);

			int numOfPoints = this.PointCollection.Count;
			// This is the end of the Z block: 40, plus 24 per point, plus 16 for the Z range,
			// which gives 128 with 3 points. The block itself starts after the XY pairs, at 88.
			int totalLength = ArcMultiPointShape.HeaderSize
				+ (ArcShapeElement.DoubleSize * 2 + ArcShapeElement.DoubleSize) * numOfPoints
				+ ArcShapeElement.ZMinMaxSize;
			if (totalLength > contentsLength)
				return;

			int cursor = bufferCursor + ArcMultiPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2 * numOfPoints;
			this.LoadZMinMaxAndZCollectionFromBuffer(buffer, cursor, numOfPoints);

			// The M block adds 16 for its range and 8 per point, so 168 bytes with 3 points,
			// starting where Z ends at 128.
			if (ArcMultiPointShape.HeaderSize + (ArcShapeElement.DoubleSize * 2 + 16) * numOfPoints
				+ ArcShapeElement.ZMinMaxSize + ArcShapeElement.MMinMaxSize > contentsLength)
			{
				return;
			}

			cursor = bufferCursor + totalLength;
			this.LoadMMinMaxAndMCollectionFromBuffer(buffer, cursor, numOfPoints);
		}
	}
}

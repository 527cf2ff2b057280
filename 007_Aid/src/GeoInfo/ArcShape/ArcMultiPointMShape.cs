/*
 * Extends the XY multipoint reader with an M block read after the points. Min, Max and each point
 * are created as ArcPointM so the M loader can cast them.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcMultiPointMShape : ArcMultiPointShape
	{
		public ArcMultiPointMShape()
		{
			this.Min = new ArcPointM();
			this.Max = new ArcPointM();
		}

		public ArcMultiPointMShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Min = new ArcPointM();
			this.Max = new ArcPointM();
			this.LoadFromBuffer(buffer, bufferCursor, contentsLength);
		}

		public override ArcPoint CreateArcPoint()
		{
			return new ArcPointM();
		}

		protected override ArcPoint CreateArcPointFromBuffer(byte[] buffer, int bufferCursor)
		{
			ArcPointM item = new ArcPointM();
			item.LoadXYFromBuffer(buffer, bufferCursor);
			return item;
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			// The base fills PointCollection, and its count then positions the M block.
			base.LoadFromBuffer(buffer, bufferCursor, contentsLength);

			int numOfPoints = this.PointCollection.Count;
			// This needs the 40 header bytes, 16 for the M range and 24 per point for X, Y and M,
			// so 128 bytes with 3 points; the M block starts after the XY pairs, at 88.
			if (ArcMultiPointShape.HeaderSize + ArcShapeElement.MMinMaxSize
				+ ArcShapeElement.DoubleSize * 3 * numOfPoints
				> contentsLength)
			{
				return;
			}

			int cursor = bufferCursor + ArcMultiPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2 * numOfPoints;
			this.LoadMMinMaxAndMCollectionFromBuffer(buffer, cursor, numOfPoints);
		}
	}
}

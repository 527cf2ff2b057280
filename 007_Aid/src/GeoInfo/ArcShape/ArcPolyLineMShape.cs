/*
 * Extends the polyline reader with an M block after the part indexes and XY points, using
 * ArcPointM for Min, Max and the points.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPolyLineMShape : ArcPolyLineShape
	{
		public ArcPolyLineMShape() : base()
		{
			this.Min = new ArcPointM();
			this.Max = new ArcPointM();
		}

		/// <summary>
		/// With no explicit base call, the parameterless base chain runs first; ArcPointM bounds
		/// are then swapped in before loading, because the M loader casts them.
		/// </summary>
		public ArcPolyLineMShape(byte[] buffer, int bufferCursor, int contentsLength)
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
			base.LoadFromBuffer(buffer, bufferCursor, contentsLength);

			// The counts come from the collections the base filled. If the base stopped early,
			// both are zero and only the 16-byte M range at 44 is read, provided it fits.
			int numOfParts = this.PartIndexCollection.Count;
			int numOfPoints = this.PointCollection.Count;

			// With 2 parts and 3 points this is 44 + 8 + 72 + 16 = 140 bytes, and the M block
			// starts at 44 + 8 + 48 = 100.
			if (ArcPolyLineShape.HeaderSize
				+ ArcShapeElement.PartIndexSize * numOfParts + ArcShapeElement.DoubleSize * 3 * numOfPoints
				+ ArcShapeElement.MMinMaxSize > contentsLength)
			{
				return;
			}

			int cursor = bufferCursor + ArcPolyLineShape.HeaderSize
				+ ArcShapeElement.PartIndexSize * numOfParts + ArcShapeElement.DoubleSize * 2 * numOfPoints;

			this.LoadMMinMaxAndMCollectionFromBuffer(buffer, cursor, numOfPoints);
		}
	}
}

/*
 * Extends the polyline reader with a Z block after the XY points and an optional M block after Z,
 * using ArcPointZ for Min, Max and the points.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPolyLineZShape : ArcPolyLineShape
	{
		public ArcPolyLineZShape() : base()
		{
			this.Min = new ArcPointZ();
			this.Max = new ArcPointZ();
		}

		public ArcPolyLineZShape(byte[] buffer, int bufferCursor, int contentsLength)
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

			int numOfParts = this.PartIndexCollection.Count;
			int numOfPoints = this.PointCollection.Count;

			// This is the end of the Z block: the header, 4 bytes per part, 24 per point and 16
			// for the Z range. With 2 parts and 3 points it is 44 + 8 + 72 + 16 = 140, and Z
			// starts after the XY pairs at 100.
			int totalZHeaderLength = ArcPolyLineShape.HeaderSize
				+ ArcShapeElement.PartIndexSize * numOfParts + (ArcShapeElement.DoubleSize * 2 + ArcShapeElement.DoubleSize) * numOfPoints
				+ ArcShapeElement.ZMinMaxSize;

			if (totalZHeaderLength > contentsLength)
				return;

			int cursor = bufferCursor + ArcPolyLineShape.HeaderSize
				+ ArcShapeElement.PartIndexSize * numOfParts + ArcShapeElement.DoubleSize * 2 * numOfPoints;

			this.LoadZMinMaxAndZCollectionFromBuffer(buffer, cursor, numOfPoints);

			// M adds 8 per point and a 16-byte range, 180 bytes in the example, and it begins
			// where Z ends, at 140.
			int totalMHeaderLength = totalZHeaderLength
				+ numOfPoints * ArcShapeElement.DoubleSize + ArcShapeElement.MMinMaxSize;

			if (totalMHeaderLength > contentsLength)
				return;

			cursor = bufferCursor + totalZHeaderLength;
			this.LoadMMinMaxAndMCollectionFromBuffer(buffer, cursor, numOfPoints);
		}
	}
}

/*
 * Reads one point with X and Y, then Z and an optional M, into an ArcPointZ.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPointZShape : ArcPointShape
	{
		public ArcPointZShape()
		{
			this.Point = new ArcPointZ();
		}

		public ArcPointZShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Point = new ArcPointZ();
			this.LoadFromBuffer(buffer, bufferCursor, contentsLength);
		}

		public override ArcPoint CreateArcPoint()
		{
			return new ArcPointZ();
		}

		protected override ArcPoint CreateArcPointFromBuffer(byte[] buffer, int bufferCursor)
		{
			ArcPointZ item = new ArcPointZ();
			item.LoadXYFromBuffer(buffer, bufferCursor);
			// The packed form stores X, Y, Z and M at offsets 0, 8, 16 and 24.
			item.LoadZFromBuffer(buffer, bufferCursor + ArcShapeElement.DoubleSize * 2);
			item.LoadMFromBuffer(buffer, bufferCursor + ArcShapeElement.DoubleSize * 3);
			return item;
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			base.LoadFromBuffer(buffer, bufferCursor, contentsLength);

			// Z occupies bytes 20 to 27, so 28 bytes are required for Z and 36 for M, which starts
			// at 28.
			int headerLength = ArcPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2 + ArcShapeElement.DoubleSize;
			if (headerLength > contentsLength)
				return;

			ArcPointZ pt = this.Point as ArcPointZ;
			int cursor = bufferCursor + ArcPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2;
			pt.LoadZFromBuffer(buffer, cursor);

			if (headerLength + ArcShapeElement.DoubleSize > contentsLength)
				return;

			ArcPointM ptM = this.Point as ArcPointM;
			cursor = bufferCursor + headerLength;
			ptM.LoadMFromBuffer(buffer, cursor);
		}
	}
}

/*
 * Reads a single point followed by its M value, using an ArcPointM so the measure has a field to
 * land in.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPointMShape : ArcPointShape
	{
		public ArcPointMShape()
		{
			this.Point = new ArcPointM();
		}

		public ArcPointMShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Point = new ArcPointM();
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
			// In this form X, Y and M sit together in 24 bytes, so M is read at offset 16.
			item.LoadMFromBuffer(buffer, bufferCursor + ArcShapeElement.DoubleSize * 2);
			return item;
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			base.LoadFromBuffer(buffer, bufferCursor, contentsLength);

			// M occupies bytes 20 to 27 after the 4-byte header, so at least 28 bytes are
			// required; otherwise only X and Y are kept.
			if (ArcPointShape.HeaderSize + ArcShapeElement.DoubleSize * 3 > contentsLength)
				return;

			ArcPointM pt = this.Point as ArcPointM;
			int cursor = bufferCursor + ArcPointShape.HeaderSize + ArcShapeElement.DoubleSize * 2;
			pt.LoadMFromBuffer(buffer, cursor);
		}
	}
}

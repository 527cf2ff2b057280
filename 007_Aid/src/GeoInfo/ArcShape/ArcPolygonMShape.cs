/*
 * A polygon with M values, loaded exactly as ArcPolyLineMShape loads a polyline.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPolygonMShape : ArcPolyLineMShape
	{
		public ArcPolygonMShape() : base()
		{
		}

		public ArcPolygonMShape(byte[] buffer, int bufferCursor, int contentsLength)
			: base(buffer, bufferCursor, contentsLength)
		{
		}
	}
}

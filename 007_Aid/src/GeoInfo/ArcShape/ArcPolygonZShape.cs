/*
 * A polygon with Z values, loaded exactly as ArcPolyLineZShape loads a polyline.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPolygonZShape : ArcPolyLineZShape
	{
		public ArcPolygonZShape() : base()
		{
		}

		public ArcPolygonZShape(byte[] buffer, int bufferCursor, int contentsLength)
			: base(buffer, bufferCursor, contentsLength)
		{
		}
	}
}

/*
 * A polygon, loaded and saved exactly as ArcPolyLineShape handles a polyline.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcPolygonShape : ArcPolyLineShape
	{
		public ArcPolygonShape() : base()
		{
		}

		public ArcPolygonShape(byte[] buffer, int bufferCursor, int contentsLength)
			: base(buffer, bufferCursor, contentsLength)
		{
		}
	}
}

using System;

namespace Aid.GarsaRo.ArcShape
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

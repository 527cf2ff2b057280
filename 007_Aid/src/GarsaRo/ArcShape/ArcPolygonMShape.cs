using System;

namespace Aid.GarsaRo.ArcShape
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

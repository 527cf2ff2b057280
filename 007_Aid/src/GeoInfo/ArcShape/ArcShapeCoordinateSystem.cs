/*
 * Turns coordinate system text into an object. The text is split into its leading keyword and its
 * top-level values, and the keyword chooses a projected, geographic or geocentric class that
 * parses the values. Any other keyword yields null.
 */
using System.IO;

namespace Aid.GeoInfo.ArcShape
{
	public abstract class ArcShapeCoordinateSystem : ArcShapeCoordinateSystemElement
	{
		#region メソッド

		public static ArcShapeCoordinateSystem From(Stream stream)
		{
			string coordinateSystemText;
			// Disposing the reader also closes the stream it wraps.
			using (var sr = new StreamReader(stream))
				coordinateSystemText = sr.ReadToEnd();
			return From(coordinateSystemText);
		}

		public static ArcShapeCoordinateSystem From(string coordinateSystemString)
		{
			string header;
			string[] values;
			DecodeArcShapeCoordinateSystemString(coordinateSystemString, out header, out values);

			ArcShapeCoordinateSystem acs = null;
			switch (header)
			{
				case "PROJCS":
					acs = new ProjectedCoordinateSystem(values);
					break;
				case "GEOGCS":
					acs = new GeographicCoordinateSystem(values);
					break;
				case "GEOCCS":
					acs = new GeocentricCoordinateSystem(values);
					break;
			}

			return acs;
		}

		#endregion
	}
}

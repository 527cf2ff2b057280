/*
 * Models a projected coordinate system as a name, a geographic coordinate system, a projection, a
 * set of named numeric parameters and a linear unit, and writes it back as PROJCS text. It can be
 * built from those pieces, from the ordered element strings of a parsed PROJCS definition, or by
 * the UTM factory from a latitude and longitude. Both constructors store parameters under
 * lower-cased names, which is why the typed getters such as CentralMeridian can look them up by
 * fixed lower-case keys whatever spelling the source used.
 */
using System;
using System.Collections.Generic;

namespace Aid.GeoInfo.ArcShape
{
	/// <summary>
	/// Defines a coordinate system in which the earth's surface is modelled on a plane.
    /// In many ways this is the more important of the coordinate systems as all map data 
	/// is in an a projected coordinate system.
	/// </summary>
	public class ProjectedCoordinateSystem : ArcShapeCoordinateSystem
	{
		/// <summary>
		/// Builds a WGS 1984 Transverse Mercator system in meters for the UTM zone and latitude
		/// band that contain the given point in degrees.
		/// </summary>
		public static ProjectedCoordinateSystem CreateUtmCoordinateSystem(double lat, double lon)
		{
			// Worked example: lon 190 gives (int)(370 / 360) = 1, so 190 + 180 - 360 - 180 = -170.
			// Lon 180 becomes -180, which then lands in zone 1.
			lon = lon + 180 - (int)((lon + 180) / 360) * 360 - 180; // normalize lon from -180 ~ 180
			// Zones are six degrees wide, counted from -180. Lon -170 gives (int)(10 / 6) + 1 = 2,
			// and lon 179 gives 59 + 1 = 60.
			int zone = (int)((lon + 180) / 6) + 1;

			// The band from 56 to 64 north, between 3 and 12 east, is widened into zone 32.
			if (lat >= 56.0 && lat < 64.0 && lon >= 3.0 && lon < 12.0)
				zone = 32;

			// Special zones for Svalbard
			if (lat >= 72.0 && lat < 84.0)
			{
				// Between 72 and 84 north the longitude ranges map only to zones 31, 33, 35 and
				// 37, so zones 32, 34 and 36 are never produced there. Longitudes outside 0 to 42
				// keep the zone already computed.
				if (lon >= 0.0 && lon < 9.0)
					zone = 31;
				else if (lon >= 9.0 && lon < 21.0)
					zone = 33;
				else if (lon >= 21.0 && lon < 33.0)
					zone = 35;
				else if (lon >= 33 && lon < 42.0)
					zone = 37;
			}

			// Zone 32 gives 31 * 6 - 180 + 3 = 9 degrees east as its central meridian.
			double longOrigin = (zone - 1) * 6 - 180 + 3;  //+3 puts origin in middle of zone

			// Get the UTM latitude band letter
			char UtmChar;
			// Bands are eight degrees wide, starting with C at -80 and going upward, and X also
			// takes exactly 84. A latitude outside -80 to 84 falls through to 'N'.
			if (84.0 >= lat && lat >= 72.0) UtmChar = 'X';
			else if (72.0 > lat && lat >= 64.0) UtmChar = 'W';
			else if (64.0 > lat && lat >= 56.0) UtmChar = 'V';
			else if (56.0 > lat && lat >= 48.0) UtmChar = 'U';
			else if (48.0 > lat && lat >= 40.0) UtmChar = 'T';
			else if (40.0 > lat && lat >= 32.0) UtmChar = 'S';
			else if (32.0 > lat && lat >= 24.0) UtmChar = 'R';
			else if (24.0 > lat && lat >= 16.0) UtmChar = 'Q';
			else if (16.0 > lat && lat >= 8.0) UtmChar = 'P';
			else if (8.0 > lat && lat >= 0.0) UtmChar = 'N';
			else if (0.0 > lat && lat >= -8.0) UtmChar = 'M';
			else if (-8.0 > lat && lat >= -16.0) UtmChar = 'L';
			else if (-16.0 > lat && lat >= -24.0) UtmChar = 'K';
			else if (-24.0 > lat && lat >= -32.0) UtmChar = 'J';
			else if (-32.0 > lat && lat >= -40.0) UtmChar = 'H';
			else if (-40.0 > lat && lat >= -48.0) UtmChar = 'G';
			else if (-48.0 > lat && lat >= -56.0) UtmChar = 'F';
			else if (-56.0 > lat && lat >= -64.0) UtmChar = 'E';
			else if (-64.0 > lat && lat >= -72.0) UtmChar = 'D';
			else if (-72.0 > lat && lat >= -80.0) UtmChar = 'C';
			else UtmChar = 'N';

			// The zone is zero-padded to two digits and followed by the band letter. For example,
			// zone 2 at latitude 45 gives WGS_1984_UTM_Zone_02T.
			string name = string.Format("WGS_1984_UTM_Zone_{0}", zone.ToString().PadLeft(2, '0') + UtmChar);
			var arrParams = new List<Parameter>();
			// Standard UTM values: a 500 km false easting keeps eastings positive across the zone,
			// and the 0.9996 scale factor applies at the central meridian. False northing is 0
			// in the north and 10,000,000 m for southern bands.
			arrParams.Add(new Parameter("False_Easting", 500000.0));
			arrParams.Add(new Parameter("False_Northing", lat < 0.0 ? 10000000.0 : 0.0));
			arrParams.Add(new Parameter("Central_Meridian", longOrigin));
			arrParams.Add(new Parameter("Scale_Factor", 0.9996));
			arrParams.Add(new Parameter("Latitude_of_Origin", 0.0));

			// The constructor lower-cases these parameter names, so FalseEasting, CentralMeridian
			// and the other getters find the entries.
			return new ProjectedCoordinateSystem(name,
					GeographicCoordinateSystem.Wgs1984, Projection.TransverseMercator,
					arrParams, LinearUnit.Meter);
		}

		/// <summary>
		/// Looks up the lower-cased key. TryGetValue leaves parameter null when the key is absent,
		/// so a missing entry reads as null instead of throwing. Each getter below follows the same
		/// pattern with its own key.
		/// </summary>
		public double? CentralMeridian
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("central_meridian", out parameter);

				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? ScaleFactor
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("scale_factor", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? StandardParallel1
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("standard_parallel_1", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? StandardParallel2
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("standard_parallel_2", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LongitudeOfCenter
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("longitude_of_center", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LatitudeOfCenter
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("latitude_of_center", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LongitudeOfOrigin
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("longitude_of_origin", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LatitudeOfOrigin
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("latitude_of_origin", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? FalseEasting
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("false_easting", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? FalseNorthing
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("false_northing", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? Azimuth
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("azimuth", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}


		public double? LongitudeOfPoint1
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("longitude_of_point_1", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LatitudeOfPoint1
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("latitude_of_point_1", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LongitudeOfPoint2
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("longitude_of_point_2", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LatitudeOfPoint2
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("latitude_of_point_2", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LongitudeOfPoint3
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("longitude_of_point_3", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LatitudeOfPoint3
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("latitude_of_point_3", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? LandsatNumber
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("landsat_number", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? PathNumber
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("path_number", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? PerspectivePointHeight
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("perspective_point_height", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		public double? Fipszone
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("fipszone", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		/// <summary>
		/// Reads a parameter literally named zone. The UTM factory stores its zone only in the
		/// name, never as a parameter, so this getter is null for those systems.
		/// </summary>
		public double? Zone
		{
			get
			{
				Parameter parameter;
				this.m_Parameters.TryGetValue("zone", out parameter);
				if (parameter == null)
					return null;
				else
					return parameter.Value;
			}
		}

		#region Field
		private string m_Name;
		private GeographicCoordinateSystem m_GeographicCoordinateSystem;
		private Projection m_Projection;
		/// <summary>
		/// Keyed by the lower-cased parameter name. Two names that differ only in case collide, and
		/// Dictionary.Add throws ArgumentException.
		/// </summary>
		private Dictionary<string, Parameter> m_Parameters = new Dictionary<string, Parameter>();
		private LinearUnit m_LinearUnit;
		#endregion

		#region Constructor

		/// <summary>
		/// Every argument is required: a null or empty name, or any null component, throws
		/// ArgumentNullException before any field is set.
		/// </summary>
		public ProjectedCoordinateSystem(string name, GeographicCoordinateSystem geographicCoordinateSystem, Projection projection, List<Parameter> parameters, LinearUnit linearUnit)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
				
			if (geographicCoordinateSystem == null)
				throw new ArgumentNullException("geographicCoordinateSystem");

			if (projection == null)
				throw new ArgumentNullException("projection");

			if (parameters == null)
				throw new ArgumentNullException("parameters");

			if (linearUnit == null)
				throw new ArgumentNullException("linearUnit");

			m_Name = name;
			m_GeographicCoordinateSystem = geographicCoordinateSystem;
			m_Projection = projection;
			
			// Place the parameters in a hash table
			foreach (Parameter parameter in parameters)
				m_Parameters.Add(parameter.Name.ToLower(), parameter);

			m_LinearUnit = linearUnit;
		}

		/// <summary>
		/// Parses the ordered element strings of a PROJCS definition. Element 0 is the name,
		/// element 1 must be GEOGCS, element 2 must be PROJECTION, the last must be UNIT, and
		/// everything in between must be PARAMETER. Any other prefix in those positions throws
		/// ArgumentException.
		/// </summary>
		public ProjectedCoordinateSystem(string[] parameters)
		{
			// Parse the parameters
			for (int i = 0; i < parameters.Length; i++)
			{
				string prefix;
				string[] xparameters;

				// Get the first coordinate system value
				string text = parameters[i];

				// Element 0 is plain text rather than a PREFIX[...] element, so it is only trimmed
				// and unquoted, never decoded.
				if (i == 0)
					m_Name = text.Trim().Trim('"');
				else
				{
					// Splits the element into its keyword and inner strings, and those strings go
					// to the matching type's string-array constructor.
					ArcShapeCoordinateSystemElement.DecodeArcShapeCoordinateSystemString(text, out prefix, out xparameters);

					if (i == 1)
					{
						if (prefix == "GEOGCS")
							m_GeographicCoordinateSystem = new GeographicCoordinateSystem(xparameters);
						else
							throw new ArgumentException("parameters");
					}
					else if (i == 2)
					{
						if (prefix == "PROJECTION")
							m_Projection = new Projection(xparameters);
						else
							throw new ArgumentException("parameters");
					}
					else if (i == parameters.Length - 1)
					{
						// The last-element check comes after the index 1 and 2 cases. With only
						// three elements, index 2 is read as PROJECTION, no UNIT is read, and the
						// final check throws, so at least four elements are needed.
						if (prefix == "UNIT")
							m_LinearUnit = new LinearUnit(xparameters);
						else
							throw new ArgumentException("parameters");
					}
					else
					{
						if (prefix == "PARAMETER")
						{
							Parameter parameter = new Parameter(xparameters);
							if (parameter != null)
								m_Parameters.Add(parameter.Name.ToLower(), parameter);
						}
						else
							throw new ArgumentException("parameters");
					}
				}
			}

			// Rejects input that has no name or lacks a GEOGCS, PROJECTION or UNIT. An empty array
			// skips the loop entirely and fails here on the name.
			if (string.IsNullOrEmpty(m_Name))
				throw new ArgumentException("parameters");

			if (m_GeographicCoordinateSystem == null)
				throw new ArgumentException("parameters");

			if (m_Projection == null)
				throw new ArgumentException("parameters");

			if (m_LinearUnit == null)
				throw new ArgumentException("parameters");
		}

		#endregion

		#region Property

		public string Name
		{
			get { return m_Name; }
		}
		public GeographicCoordinateSystem GeographicCoordinateSystem
		{
			get { return m_GeographicCoordinateSystem; }
		}
		public Projection Projection
		{
			get { return m_Projection; }
		}
		/// <summary>
		/// Returns the live dictionary, so changes made through it show up in the getters and in
		/// ToString.
		/// </summary>
		public Dictionary<string, Parameter> Parameters
		{
			get { return m_Parameters; }
		}
		public LinearUnit LinearUnit
		{
			get { return m_LinearUnit; }
		}
		#endregion

		#region Method

		/// <summary>
		/// Each parameter's text is prefixed with a comma, so the parameters follow PROJECTION in
		/// the dictionary's enumeration order. With no parameters, the output is just
		/// PROJECTION[...],UNIT[...].
		/// </summary>
		public override string ToString()
		{
			string str = string.Empty;

			// Iterate the members in a hash table
			foreach (Parameter parameter in m_Parameters.Values)
				str += "," + parameter.ToString();

			return string.Format("PROJCS[\"{0}\",{1},{2}{3},{4}]",
				 m_Name, m_GeographicCoordinateSystem.ToString(), m_Projection.ToString(), str, m_LinearUnit.ToString()
				);
		}

		#endregion
	}
}

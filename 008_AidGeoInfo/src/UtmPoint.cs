/*
 * Represents a UTM coordinate as easting X, northing Y, height Z and the UtmZone the values are
 * measured in. Arithmetic with Vector3 or Vector4 shifts the coordinates and keeps the zone.
 * Subtracting two points, or calling ChangeZone, re-projects through latitude and longitude when
 * the zones differ. ToLatLonPoint inverts the transverse Mercator projection with the given
 * ellipsoid, or with RefEllipsoid.Default when none is given. Equality compares all three
 * coordinates and the zone exactly.
 */
namespace Aid.GeoInfo
{
	#region using

    using System;
	using System.Runtime.Serialization;
	using System.Globalization;

    using Aid.Geometry;

	#endregion using

	[DataContract]
    public struct UtmPoint
    {
		#region static

		private const string TabString = "\t";
		/// <summary>
		/// Column header matching the tab-separated order that ToString writes.
		/// </summary>
		public const string HeaderString = "X\tY\tZ\tUtmZone";

		/// <summary>
		/// Origin in the zone built from latitude 0 and longitude 0, which works out to zone "31N".
		/// </summary>
		private static UtmPoint _Zero  = new UtmPoint(0, 0, 0, UtmZone.Zero);

		public static UtmPoint Zero
		{
			get
			{
				return _Zero;
			}
		}

        #endregion static

		#region data

		[DataMember(Name="x")]
        private double _X;
		[DataMember(Name="y")]
        private double _Y;
		[DataMember(Name="z")]
        private double _Z;
		[DataMember(Name="zone")]
        private UtmZone _Zone;

		#endregion data

		#region methods

		#region struct constructor

		public UtmPoint(double x, double y, double z, UtmZone zone)
        {
			_X = x;
			_Y = y;
			_Z = z;
			_Zone = zone;
        }
		public UtmPoint(Vector3 v, UtmZone zone)
		{
			_X = v.X;
			_Y = v.Y;
			_Z = v.Z;
			_Zone = zone;
		}

		#endregion struct constructor

		#region operator methods

		#region + op

		/// <summary>
		/// Only X, Y and Z take part; the point's zone is carried over unchanged.
		/// </summary>
		public static UtmPoint operator +(UtmPoint u, Vector3 v)
		{
			return new UtmPoint(u.X + v.X, u.Y + v.Y, u.Z + v.Z, u.Zone);
		}
		public static UtmPoint operator +(Vector3 v, UtmPoint u)
		{
			return new UtmPoint(u.X + v.X, u.Y + v.Y, u.Z + v.Z, u.Zone);
		}
		public static UtmPoint operator -(UtmPoint u, Vector3 v)
		{
			return new UtmPoint(u.X - v.X, u.Y - v.Y, u.Z - v.Z, u.Zone);
		}
		public static UtmPoint operator -(Vector3 v, UtmPoint u)
		{
			return new UtmPoint(u.X - v.X, u.Y - v.Y, u.Z - v.Z, u.Zone);
		}

		/// <summary>
		/// The vector's W component is ignored.
		/// </summary>
		public static UtmPoint operator +(UtmPoint u, Vector4 v)
		{
			return new UtmPoint(u.X + v.X, u.Y + v.Y, u.Z + v.Z, u.Zone);
		}
		public static UtmPoint operator +(Vector4 v, UtmPoint u)
		{
			return new UtmPoint(u.X + v.X, u.Y + v.Y, u.Z + v.Z, u.Zone);
		}
		public static UtmPoint operator -(UtmPoint u, Vector4 v)
		{
			return new UtmPoint(u.X - v.X, u.Y - v.Y, u.Z - v.Z, u.Zone);
		}
		public static UtmPoint operator -(Vector4 v, UtmPoint u)
		{
			return new UtmPoint(u.X - v.X, u.Y - v.Y, u.Z - v.Z, u.Zone);
		}

		/// <summary>
		/// Gives the difference as a vector in u2's zone. When the zones differ, u1 is first
		/// converted to latitude and longitude with the default ellipsoid and re-projected into
		/// u2's zone.
		/// </summary>
		public static Vector3 operator -(UtmPoint u1, UtmPoint u2)
		{
			UtmPoint w1;
			if (u1.Zone == u2.Zone)
			{
				w1 = u1;
			}
			else
			{
				w1 = u1.ToLatLonPoint().ToUtmPoint(u2.Zone);
			}

			Vector3 w1a = (Vector3)w1;
			Vector3 w2a = (Vector3)u2;

			// Splits each coordinate into a truncated integer part and a fractional remainder, and
			// subtracts the parts separately so large eastings and northings lose less precision.
			// For example, 500000.25 minus 499999.75 gives 1 from the integer parts plus -0.5 from
			// the remainders, which is 0.5.
			Vector3 w1a_r = new Vector3((int)w1a.X, (int)w1a.Y, (int)w1a.Z);
			Vector3 w1a_m = w1a - w1a_r;

			Vector3 w2a_r = new Vector3((int)w2a.X, (int)w2a.Y, (int)w2a.Z);
			Vector3 w2a_m = w2a - w2a_r;

			return w1a_r - w2a_r + (w1a_m - w2a_m);
		}

		#endregion + op

		#region == op

		public static bool operator ==(UtmPoint u1, UtmPoint u2)
		{
			if (u1.X == u2.X && u1.Y == u2.Y && u1.Z == u2.Z && u1.Zone == u2.Zone)
			{
				return true;
			}

			return false;
		}
		public static bool operator !=(UtmPoint u1, UtmPoint u2)
		{
			return !(u1 == u2);
		}

		#endregion == op

		#region named op

		public static UtmPoint Add(UtmPoint u, Vector3 v)
		{
			return u + v;
		}
		public static UtmPoint Add(Vector3 v, UtmPoint u)
		{
			return v + u;
		}
		public static UtmPoint Subtract(UtmPoint u, Vector3 v)
		{
			return u - v;
		}
		public static UtmPoint Subtract(Vector3 v, UtmPoint u)
		{
			return v - u;
		}

		public static UtmPoint Add(UtmPoint u, Vector4 v)
		{
			return u + v;
		}
		public static UtmPoint Add(Vector4 v, UtmPoint u)
		{
			return v + u;
		}
		public static UtmPoint Subtract(UtmPoint u, Vector4 v)
		{
			return u - v;
		}
		public static UtmPoint Subtract(Vector4 v, UtmPoint u)
		{
			return v - u;
		}

		public static Vector3 Subtract(UtmPoint u1, UtmPoint u2)
		{
			return u1 - u2;
		}

		#endregion named op

		#region cast op

		public static explicit operator Vector3(UtmPoint u)
		{
			return new Vector3(u.X, u.Y, u.Z);
		}
		/// <summary>
		/// W is set to 1, so the result behaves as a position under 4x4 transforms.
		/// </summary>
		public static explicit operator Vector4(UtmPoint u)
		{
			return new Vector4(u.X, u.Y, u.Z, 1);
		}

		#endregion cast op

		#endregion operator methods

		#region property

		public double X
		{
			get
			{
				return _X;
			}
			set
			{
				_X = value;
			}
		}
		public double Y
		{
			get
			{
				return _Y;
			}
			set
			{
				_Y = value;
			}
		}
		public double Z
		{
			get
			{
				return _Z;
			}
			set
			{
				_Z = value;
			}
		}
		public UtmZone Zone
		{
			get
			{
				return _Zone;
			}
			set
			{
				_Zone = value;
			}
		}

		#endregion property

		/// <summary>
		/// A matching zone returns this value unchanged. Otherwise the point is round-tripped
		/// through latitude and longitude using RefEllipsoid.Default.
		/// </summary>
		public UtmPoint ChangeZone(UtmZone zone)
		{
			if (_Zone != zone)
			{
				return ToLatLonPoint().ToUtmPoint(zone);
			}
			return this;
		}

		/// <summary>
		/// Uses invariant culture so the decimal separator does not depend on locale.
		/// </summary>
		public override string ToString()
		{
			return (
				X.ToString(CultureInfo.InvariantCulture) + TabString +
				Y.ToString(CultureInfo.InvariantCulture) + TabString +
				Z.ToString(CultureInfo.InvariantCulture) + TabString +
				Zone.ToString());
		}

		/// <summary>
		/// Leaves the zone out, so points that differ only by zone share a hash. Equals still tells
		/// them apart.
		/// </summary>
		public override int GetHashCode()
		{
			return _X.GetHashCode() ^ _Y.GetHashCode() ^ _Z.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is UtmPoint)
			{
				UtmPoint op = (UtmPoint)obj;

				return this == op;
			}

			return false;
		}

		public LatLonPoint ToLatLonPoint()
		{
			return ToLatLonPoint(RefEllipsoid.Default);
		}
		public LatLonPoint ToLatLonPoint(RefEllipsoid refEllipsoid)
		{
			if (refEllipsoid == null)
			{
				throw new ArgumentNullException("refEllipsoid");
			}

			// Uses the UTM scale factor on the central meridian. ee is the second eccentricity
			// squared, and n is derived from e to feed the footpoint-latitude series.
			double k0 = 0.9996;
			double a = refEllipsoid.EquatorialRadius;
			double e = refEllipsoid.EccentricitySquared;
			double ee = e / (1 - e);
			double n = (1 - Math.Sqrt(1 - e)) / (1 + Math.Sqrt(1 - e));

			// Removes the UTM false easting, so x is the offset from the zone's central meridian.
			double x = this.X - 500000;
			double y = this.Y;

			// Letters before 'N' are southern bands, so the southern false northing is removed and
			// y becomes negative south of the equator.
			if ((int)this.Zone.ZoneLetter - (int)'N' < 0)
			{
				// Southern Hemisphere
				y -= 10000000;
			}

			double lon_ref = Zone.RefLon;

			// Scales the northing to an angle via a series in e. mu then adds sine terms in n to
			// give the footpoint latitude in radians.
			double M = (y / k0) / (a * (1 - e / 4 - (3 * e * e) / 64 - (5 * e * e * e) / 256));
			double mu = M + ((3 * n / 2) - ((27 * n * n * n) / 32)) * Math.Sin(2 * M) +
				((21 * n * n / 16) - (55 * n * n * n * n / 32)) * Math.Sin(4 * M) +
				(151 * n * n * n) / 96 * Math.Sin(6 * M);

			// r and rho are the curvature radii at the footpoint, lt2 is tan squared, and d is the
			// scaled easting that drives both series below.
			double r = a / Math.Sqrt(1 - e * Math.Sin(mu) * Math.Sin(mu));

			double lt2 = Math.Tan(mu) * Math.Tan(mu);
			double ee1 = ee * Math.Cos(mu) * Math.Cos(mu);
			double rho = a * (1 - e) / Math.Pow(1 - e * Math.Sin(mu) * Math.Sin(mu), 1.5);
			double d = x / (r * k0);

			// Corrects the footpoint latitude by a series in even powers of d and converts the
			// result to degrees.
			double lat = (mu - r * Math.Tan(mu) / rho *
			   (d * d / 2 - (5 + 3 * lt2 + 10 * ee1 - 4 * ee1 * ee1 - 9 * ee) * d * d * d * d / 24 +
				   (61 + 90 * lt2 + 298 * ee1 + 45 * lt2 * lt2 - 252 * ee - 3 * ee1 * ee1) *
				   d * d * d * d * d * d / 720)) * 180 / Math.PI;

			double lon = (d - (1 + 2 * lt2 + ee1) * d * d * d / 6 +
			   (5 - 2 * ee1 + 28 * lt2 - 3 * ee1 * ee1 + 8 * ee + 24 * lt2 * lt2) *
				   d * d * d * d * d / 120) / Math.Cos(mu);

			// The longitude series gives radians from the central meridian; it is converted to
			// degrees and added to the zone's RefLon. Z passes through unchanged as the height.
			double lon_d = lon_ref + lon * 180 / Math.PI;


			return new LatLonPoint(lat, lon_d, this.Z);
		}

		#endregion methods
	}
}

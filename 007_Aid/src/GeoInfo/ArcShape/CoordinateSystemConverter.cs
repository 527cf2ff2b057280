/*
 * Converts points between geocentric XYZ, geographic longitude/latitude/height and Transverse
 * Mercator grid coordinates. Datum changes go through geocentric space: GeogcsToGeogcs chains
 * GeogcsToGeoccs into GeoccsToGeogcs in meters. The two projection methods reject any projection
 * other than Transverse Mercator. They then expand series in the squared eccentricity, whose
 * meridian arc terms MeridS evaluates. Geographic points hold longitude in X and latitude in Y,
 * projected points hold easting in X and northing in Y, and the geocentric conversions pass each
 * point's M value through.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public static class CoordinateSystemConverter
	{
		/// <summary>
		/// Gets longitude from a quadrant-corrected arctangent and latitude from a single
		/// closed-form step rather than iteration, then height from that latitude; inputs are first
		/// scaled to meters and angles come back in destinationUnit.
		/// </summary>
		public static ArcPointZ GeoccsToGeogcs(ArcPointZ sourcePoint, LinearUnit sourceUnit, Spheroid spheroid, AngularUnit destinationUnit)
		{
			double x = sourceUnit.ConvertTo(LinearUnit.Meter, sourcePoint.X);
			double y = sourceUnit.ConvertTo(LinearUnit.Meter, sourcePoint.Y);
			double z = sourceUnit.ConvertTo(LinearUnit.Meter, sourcePoint.Z);

			double a = spheroid.SemiMajorAxis;
			double b = spheroid.InverseFlattening;
			double c = spheroid.SquaredEccentricity;

			double d = x * x + y * y;
			double e = Math.Sqrt(d);
			// A point on the polar axis (x = y = 0) has no defined longitude and would divide by
			// zero below, so it returns zeros and keeps only M.
			if (e == 0)
			{
				return new ArcPointZ(0, 0, 0, sourcePoint.M);
			}

			// Atan alone covers only -90..90 degrees, so the branches below place the angle in its
			// quadrant; for x = -1, y = -1, Atan(1) = π/4, plus π gives 5π/4, which exceeds π and
			// wraps to -3π/4.
			double f = 0;
			if (x == 0)
			{
				f = y > 0 ? Math.PI / 2 : -Math.PI / 2;
			}
			else
			{
				f = Math.Atan(y / x);
			}
			if (x < 0)
			{
				f = f + Math.PI;
			}
			if (f > Math.PI)
			{
				f = f - Math.PI * 2;
			}
			// P is the distance from the geocenter and g an auxiliary angle whose cubed sine and
			// cosine feed the latitude formula; (1 - 1/b) is derived from the inverse flattening.
			double P = Math.Sqrt(d + z * z);
			double g = Math.Atan(z / e * (1 - (1 / b) + c * a / P));
			double h = Math.Sin(g);
			h = h * h * h;
			double i = Math.Cos(g);
			i = i * i * i;
			double j1 = Math.Atan((z * (1 - 1 / b) + c * a * h) / ((1 - 1 / b) * (e - c * a * i)));
			// Height is the distance along the normal at latitude j1 less the spheroid term
			// a·sqrt(1 - e²·sin²j1), so a point on the spheroid surface gives 0.
			double H = e * Math.Cos(j1) + z * Math.Sin(j1) - a * Math.Sqrt(1 - c * Math.Sin(j1) * Math.Sin(j1));

			j1 = AngularUnit.Radian.ConvertTo(destinationUnit, j1);
			f = AngularUnit.Radian.ConvertTo(destinationUnit, f);
			return new ArcPointZ(f, j1, H, sourcePoint.M);
		}

		/// <summary>
		/// Same computation as GeoccsToGeogcs for raw meter values, writing radians into the ref
		/// outputs; on the polar axis it returns early and leaves all three outputs as the caller
		/// passed them.
		/// </summary>
		public static void XYZBLHcalc(double X, double Y, double Z, ref double Brad, ref double ALrad, ref double H, Spheroid EP)
		{
			double a = EP.SemiMajorAxis;
			double b = EP.InverseFlattening;
			double c = EP.SquaredEccentricity;

			double d = X * X + Y * Y;
			double e = Math.Sqrt(d);
			if (e == 0)
			{
				return;
			}

			if (X == 0)
			{
				ALrad = Y > 0 ? Math.PI / 2 : -Math.PI / 2;
			}
			else
			{
				ALrad = Math.Atan(Y / X);
			}
			if (X < 0)
			{
				ALrad = ALrad + Math.PI;
			}
			if (ALrad > Math.PI)
			{
				ALrad = ALrad - Math.PI * 2;
			}
			double P = Math.Sqrt(d + Z * Z);
			double f = Math.Atan(Z / e * (1 - (1 / b) + c * a / P));
			double g = Math.Sin(f);
			g = g * g * g;
			double h = Math.Cos(f);
			h = h * h * h;
			Brad = Math.Atan((Z * (1 - 1 / b) + c * a * g) / ((1 - 1 / b) * (e - c * a * h)));
			H = e * Math.Cos(Brad) + Z * Math.Sin(Brad) - a * Math.Sqrt(1 - c * Math.Sin(Brad) * Math.Sin(Brad));
		}

		/// <summary>
		/// N is the prime vertical radius at latitude a; a point at zero latitude, zero longitude
		/// and height 0 lands at (semi-major axis, 0, 0) before the unit conversion.
		/// </summary>
		public static ArcPointZ GeogcsToGeoccs(ArcPointZ sourcePoint, AngularUnit sourceUnit, Spheroid spheroid, LinearUnit destinationUnit)
		{
			// a is latitude taken from Y and b is longitude taken from X, both in radians.
			double a = sourceUnit.ConvertTo(AngularUnit.Radian, sourcePoint.Y);
			double b = sourceUnit.ConvertTo(AngularUnit.Radian, sourcePoint.X);
			double cZ = sourcePoint.Z;

			double cosLB = Math.Cos(a);
			double sinLB = Math.Sin(a);
			double cosBL = Math.Cos(b);
			double sinBL = Math.Sin(b);

			double c = spheroid.SquaredEccentricity;
			double N = spheroid.SemiMajorAxis / Math.Sqrt(1 - c * sinLB * sinLB);
			double x = LinearUnit.Meter.ConvertTo(destinationUnit, (N + cZ) * cosLB * cosBL);
			double y = LinearUnit.Meter.ConvertTo(destinationUnit, (N + cZ) * cosLB * sinBL);
			double z = LinearUnit.Meter.ConvertTo(destinationUnit, (N * (1 - c) + cZ) * sinLB);
			return new ArcPointZ(x, y, z, sourcePoint.M);
		}

		/// <summary>
		/// The point keeps its geocentric position while latitude, longitude and height are
		/// recomputed on the destination spheroid; the angles come back in the source system's
		/// angular unit.
		/// </summary>
		public static ArcPointZ GeogcsToGeogcs(ArcPointZ sourcePoint, GeographicCoordinateSystem sourceCoordinateSystem, GeographicCoordinateSystem destinationCoordinateSystem)
		{
			return GeoccsToGeogcs(GeogcsToGeoccs(sourcePoint, sourceCoordinateSystem.AngularUnit, sourceCoordinateSystem.Datum.Spheroid, LinearUnit.Meter),
			LinearUnit.Meter, destinationCoordinateSystem.Datum.Spheroid, sourceCoordinateSystem.AngularUnit);
		}

		public static ArcPointZ GeogcsToProjcs(ArcPointZ sourcePoint, GeographicCoordinateSystem sourceCoordinateSystem, ProjectedCoordinateSystem destinationCoordinateSystem, out double gamma, out double scale)
		{
			// The name comparison is case-insensitive; any other projection throws
			// ArgumentException with no message.
			if (destinationCoordinateSystem.Projection.Name.ToLower() != Projection.TransverseMercator.Name.ToLower())
			{
				throw new ArgumentException();
			}

			// After this call the point sits on the destination's datum but still in the source's
			// angular unit, which is why B and L convert from sourceCoordinateSystem.AngularUnit.
			sourcePoint = GeogcsToGeogcs(sourcePoint, sourceCoordinateSystem, destinationCoordinateSystem.GeographicCoordinateSystem);

			double B = sourceCoordinateSystem.AngularUnit.ConvertTo(AngularUnit.Radian, sourcePoint.Y);
			double L = sourceCoordinateSystem.AngularUnit.ConvertTo(AngularUnit.Radian, sourcePoint.X);

			//≥ 以下3个参数为我们指定 
			double? latitudeOfOrigin = destinationCoordinateSystem.LatitudeOfOrigin;
			double? centralMeridian = destinationCoordinateSystem.CentralMeridian;
			double? scaleFactor = destinationCoordinateSystem.ScaleFactor;

			// The three projection parameters are read as decimal degrees; .Value throws
			// InvalidOperationException if any of them is unset.
			double sourceLatitudeOfOrigin = AngularUnit.DecimalDegree.ConvertTo(AngularUnit.Radian, latitudeOfOrigin.Value);
			double sourceCentralMeridian = AngularUnit.DecimalDegree.ConvertTo(AngularUnit.Radian, centralMeridian.Value);
			double sourceScaleFactor = scaleFactor.Value;

			Spheroid spheroid = destinationCoordinateSystem.GeographicCoordinateSystem.Datum.Spheroid;

			// Powers of e² up to the eighth feed the meridian arc coefficients c0..c8; M0 = a(1 -
			// e²), N0 = a/sqrt(1 - e²) and C2 = e²/(1 - e²).
			double X2 = spheroid.SquaredEccentricity;
			double X2_2 = X2 * X2;
			double X2_3 = X2_2 * X2;
			double X2_4 = X2_2 * X2_2;
			double X2_5 = X2_4 * X2;
			double X2_6 = X2_4 * X2_2;
			double X2_7 = X2_4 * X2_3;
			double X2_8 = X2_4 * X2_4;

			double M0 = spheroid.SemiMajorAxis * (1 - spheroid.SquaredEccentricity);
			double N0 = spheroid.SemiMajorAxis / Math.Sqrt(1 - spheroid.SquaredEccentricity);
			double C2 = spheroid.SquaredEccentricity / (1 - spheroid.SquaredEccentricity);

			double c0 = 0.6556108826771379 * X2_8 + 0.65818190574646 * X2_7 + 0.6615571975708008 * X2_6 + 0.6661834716796875 * X2_5 + 0.67291259765625 * X2_4 + 0.68359375 * X2_3 + 0.703125 * X2_2 + 0.75 * X2 + 1;
			double c1 = 1.1655304580926895 * X2_8 + 1.151818335056305 * X2_7 + 1.1340980529785156 * X2_6 + 1.1103057861328125 * X2_5 + 1.07666015625 * X2_4 + 1.025390625 * X2_3 + 0.9375 * X2_2 + 0.75 * X2;
			double c2 = 0.8158713206648827 * X2_8 + 0.7678788900375366 * X2_7 + 0.7088112831115723 * X2_6 + 0.63446044921875 * X2_5 + 0.538330078125 * X2_4 + 0.41015625 * X2_3 + 0.234375 * X2_2;
			double c3 = 0.44502072036266327 * X2_8 + 0.3839394450187683 * X2_7 + 0.31502723693847656 * X2_6 + 0.23792266845703125 * X2_5 + 0.15380859375 * X2_4 + 0.068359375 * X2_3;
			double c4 = 0.1854253001511097 * X2_8 + 0.13961434364318848 * X2_7 + 0.09450817108154297 * X2_6 + 0.0528717041015625 * X2_5 + 0.01922607421875 * X2_4;
			double c5 = 0.05705393850803375 * X2_8 + 0.03490358591079712 * X2_7 + 0.017183303833007812 * X2_6 + 0.00528717041015625 * X2_5;
			double c6 = 0.012225843966007233 * X2_8 + 0.005369782447814941 * X2_7 + 0.0014319419860839844 * X2_6;
			double c7 = 0.0016301125288009644 * X2_8 + 0.00038355588912963867 * X2_7;
			double c8 = 0.00010188203305006027 * X2_8;

			// Meridian arc from the equator to the latitude of origin; subtracting it from the
			// point's own arc later makes northing zero at the origin latitude.
			double BL = MeridS(sourceLatitudeOfOrigin, M0, c0, c1, c2, c3, c4, c5, c6, c7, c8);

			double cosB = Math.Cos(B);
			double cosB2 = cosB * cosB;

			double t = Math.Tan(B);
			double t2 = t * t;
			double t4 = t2 * t2;
			double t6 = t4 * t2;

			// h2 is C2·cos²B; V = N0/sqrt(1 + h2) scales the easting and northing series, and N =
			// N0/(1 + h2)^1.5 appears only in the scale series.
			double h2 = C2 * cosB2;

			double N = N0 / Math.Sqrt(Math.Pow(1 + h2, 3));
			double V = N0 / Math.Sqrt(1 + h2);

			// L becomes the longitude difference from the central meridian, and every series term
			// below grows with its powers.
			L = L - sourceCentralMeridian;
			double L2 = L * L;
			double L4 = L2 * L2;
			double L6 = L4 * L2;

			double ME0 = MeridS(B, M0, c0, c1, c2, c3, c4, c5, c6, c7, c8);

			// Northing is built from its highest-order term inward: the bracket is multiplied by
			// V·cos²B·tanB·L², the arc difference is added, then it is scaled and false northing
			// in meters is added. Example: a point on the central meridian has L = 0, so X reduces
			// to (ME0 - BL)·k0 plus false northing.
			double X = -(-1385 + 3111 * t2 - 543 * t4 + t6) * L6 * cosB2 * cosB2 * cosB2 / 40320;
			X = X - (-61 + 58 * t2 - t4 - 270 * h2 + 330 * t2 * h2) * L4 * cosB2 * cosB2 / 720;
			X = X + (5 - t2 + 9 * h2 + 4 * h2 * h2) * L2 * cosB2 / 24;
			X = X + 0.5;
			X = X * V * cosB2 * t * L2;
			X = X + ME0 - BL;
			X = X * sourceScaleFactor;
			X = X + destinationCoordinateSystem.LinearUnit.ConvertTo(LinearUnit.Meter, destinationCoordinateSystem.FalseNorthing ?? 0.0);

			// Easting uses the same nested form; with L = 0 every term vanishes and Y equals the
			// false easting alone.
			double Y = -(-61 + 479 * t2 - 179 * t4 + t6) * L6 * cosB2 * cosB2 * cosB2 / 5040;
			Y = Y - (-5 + 18 * t2 - t4 - 14 * h2 + 58 * t2 * h2) * L4 * cosB2 * cosB2 / 120;
			Y = Y - (-1 + t2 - h2) * L2 * cosB2 / 6;
			Y = Y + 1;
			// Y here is easting before scaling; the false easting is added after it.
			Y = Y * V * cosB * L;
			Y = Y * sourceScaleFactor;
			Y = Y + destinationCoordinateSystem.LinearUnit.ConvertTo(LinearUnit.Meter, destinationCoordinateSystem.FalseEasting ?? 0.0);

			// gamma is the meridian convergence in radians, a series in L that is zero on the
			// central meridian and changes sign with L.
			gamma = cosB2 * cosB2 * (2 - t2) * L * L * L * L / 15;
			gamma = gamma + cosB2 * (1 + 3 * h2 + 2 * h2 * h2) * L * L / 3;
			gamma = gamma + 1;
			gamma = gamma * cosB * t * L;

			// Point scale factor as a series in even powers of Y, multiplied by the scale factor
			// at the end.
			scale = Y * Y * Y * Y / (24 * N * N * V * V *
	sourceScaleFactor * sourceScaleFactor *
	sourceScaleFactor * sourceScaleFactor);
			scale = scale + Y * Y / (2 * N * V * sourceScaleFactor * sourceScaleFactor);
			scale = scale + 1;
			scale = scale * sourceScaleFactor;

			// The series variables are swapped relative to the point: northing held in X goes to Y
			// and easting held in Y goes to X, giving easting-first output.
			return new ArcPointZ(sourcePoint)
			{
				X = Y,
				Y = X
			};
		}

		/// <summary>
		/// Inverts the Transverse Mercator series: finds the footpoint latitude whose meridian arc
		/// matches the unscaled northing, corrects it and the longitude with series in the unscaled
		/// easting, then moves the result onto the destination datum.
		/// </summary>
		public static ArcPointZ ProjcsToGeogcs(ArcPointZ sourcePoint, ProjectedCoordinateSystem sourceCoordinateSystem, GeographicCoordinateSystem destinationCoordinateSystem)
		{
			if (sourceCoordinateSystem.Projection.Name.ToLower() != Projection.TransverseMercator.Name.ToLower())
			{
				throw new ArgumentException();
			}

			// The false easting and northing are taken off before the series.
			double x = sourceCoordinateSystem.LinearUnit.ConvertTo(LinearUnit.Meter, sourcePoint.X - (sourceCoordinateSystem.FalseEasting ?? 0.0));
			double y = sourceCoordinateSystem.LinearUnit.ConvertTo(LinearUnit.Meter, sourcePoint.Y - (sourceCoordinateSystem.FalseNorthing ?? 0.0));

			//≥ 以下3个参数为我们指定 
			double? latitudeOfOrigin = sourceCoordinateSystem.LatitudeOfOrigin;
			double? centralMeridian = sourceCoordinateSystem.CentralMeridian;
			double? scaleFactor = sourceCoordinateSystem.ScaleFactor;

			double sourceLatitudeOfOrigin = AngularUnit.DecimalDegree.ConvertTo(AngularUnit.Radian, latitudeOfOrigin.Value);
			double sourceCentralMeridian = AngularUnit.DecimalDegree.ConvertTo(AngularUnit.Radian, centralMeridian.Value);
			double sourceScaleFactor = scaleFactor.Value;

			// Uses the source system's own spheroid for the series.
			Spheroid spheroid = sourceCoordinateSystem.GeographicCoordinateSystem.Datum.Spheroid;

			double X2 = spheroid.SquaredEccentricity;
			double X2_2 = X2 * X2;
			double X2_3 = X2_2 * X2;
			double X2_4 = X2_2 * X2_2;
			double X2_5 = X2_4 * X2;
			double X2_6 = X2_4 * X2_2;
			double X2_7 = X2_4 * X2_3;
			double X2_8 = X2_4 * X2_4;

			double M0 = spheroid.SemiMajorAxis * (1 - spheroid.SquaredEccentricity);
			double N0 = spheroid.SemiMajorAxis / Math.Sqrt(1 - spheroid.SquaredEccentricity);
			double C2 = spheroid.SquaredEccentricity / (1 - spheroid.SquaredEccentricity);

			double c0 = 0.6556108826771379 * X2_8 + 0.65818190574646 * X2_7 + 0.6615571975708008 * X2_6 + 0.6661834716796875 * X2_5 + 0.67291259765625 * X2_4 + 0.68359375 * X2_3 + 0.703125 * X2_2 + 0.75 * X2 + 1;
			double c1 = 1.1655304580926895 * X2_8 + 1.151818335056305 * X2_7 + 1.1340980529785156 * X2_6 + 1.1103057861328125 * X2_5 + 1.07666015625 * X2_4 + 1.025390625 * X2_3 + 0.9375 * X2_2 + 0.75 * X2;
			double c2 = 0 * X2_8 + 0.7678788900375366 * X2_7 + 0.7088112831115723 * X2_6 + 0.63446044921875 * X2_5 + 0.538330078125 * X2_4 + 0.41015625 * X2_3 + 0.234375 * X2_2;
			double c3 = 0.44502072036266327 * X2_8 + 0.3839394450187683 * X2_7 + 0.31502723693847656 * X2_6 + 0.23792266845703125 * X2_5 + 0.15380859375 * X2_4 + 0.068359375 * X2_3;
			double c4 = 0.1854253001511097 * X2_8 + 0.13961434364318848 * X2_7 + 0.09450817108154297 * X2_6 + 0.0528717041015625 * X2_5 + 0.01922607421875 * X2_4;
			double c5 = 0.05705393850803375 * X2_8 + 0.03490358591079712 * X2_7 + 0.017183303833007812 * X2_6 + 0.00528717041015625 * X2_5;
			double c6 = 0.012225843966007233 * X2_8 + 0.005369782447814941 * X2_7 + 0.0014319419860839844 * X2_6;
			double c7 = 0.0016301125288009644 * X2_8 + 0.00038355588912963867 * X2_7;
			double c8 = 0.00010188203305006027 * X2_8;

			double ME0 = MeridS(sourceLatitudeOfOrigin, M0, c0, c1, c2, c3, c4, c5, c6, c7, c8);

			// BL is the arc length the footpoint latitude must reach: the arc at the origin
			// latitude plus the northing divided by the scale factor.
			double BL = ME0 + y / sourceScaleFactor;
			double B0 = sourceLatitudeOfOrigin;

			// Iterates from the latitude of origin, each pass correcting B0 by a ratio built from
			// the arc mismatch MeridX - BL while Bt keeps the previous estimate. The loop stops
			// once successive estimates differ by no more than 1e-14 radians, or after 101 passes.
			double Bt = B0;
			int num = 0;
			double gammma;
			do
			{
				num++;
				Bt = B0;

				double MeridX = MeridS(B0, M0, c0, c1, c2, c3, c4, c5, c6, c7, c8);
				gammma = 2 * (MeridX - BL) * Math.Pow(1 - spheroid.SquaredEccentricity * Math.Sin(B0) * Math.Sin(B0), 1.5);
				double gammma2 = 3 * spheroid.SquaredEccentricity * (MeridX - BL) * Math.Sin(B0) * Math.Cos(B0) * Math.Sqrt(1 - spheroid.SquaredEccentricity * Math.Sin(B0) * Math.Sin(B0)) - 2 * spheroid.SemiMajorAxis * (1 - spheroid.SquaredEccentricity);
				B0 = B0 + gammma / gammma2;
			} while (num <= 100 && (Math.Abs(B0 - Bt) > 0.00000000000001 || num > 100));

			// xs is the easting with the scale factor removed; with xs = 0 both correction series
			// vanish, so B equals the footpoint latitude and L equals the central meridian.
			double xs = x / sourceScaleFactor;
			double t = Math.Tan(B0);
			double t2 = t * t;
			double t4 = t2 * t2;
			double t6 = t4 * t2;

			// sinLB2 is C2·cos²B0 at the footpoint, and Z = V·cos B0 divides every term of the
			// longitude series.
			double sinLB2 = C2 * Math.Cos(B0) * Math.Cos(B0);

			double V = N0 / Math.Sqrt(1 + sinLB2);

			double Z = V * Math.Cos(B0);

			// Latitude correction in even powers of xs; it is multiplied by tan B0 and added to
			// the footpoint latitude below.
			double B =
(1385 +
	3633 * t2 +
	4095 * t4 +
	1575 * t6
) /
(40320 * V * V * V * V * V * V * V * V) * xs * xs * xs * xs * xs * xs * xs * xs -
(61 +
	90 * t2 +
	45 * t4 +
	107 * sinLB2 -
	162 * t2 * sinLB2 -
	45 * t4 * sinLB2
) /
(720 * V * V * V * V * V * V) * xs * xs * xs * xs * xs * xs +
(5 +
	3 * t2 +
	6 * sinLB2 -
	6 * t2 * sinLB2 -
	3 * sinLB2 * sinLB2 -
	9 * t2 * sinLB2 * sinLB2
) /
(24 * V * V * V * V) * xs * xs * xs * xs -
(1 +
	sinLB2) /
	(2 * V * V) * xs * xs;
			B = B * t;
			B = B + B0;

			// Longitude difference in odd powers of xs, added to the central meridian to give
			// longitude in radians.
			double L =
-((61 + 662 * t2 + 1320 * t4 + 720 * t6) /
(5040 * V * V * V * V * V * V * Z)) * xs * xs * xs * xs * xs * xs * xs +
(5 +
	28 * t2 +
	24 * t4 +
	6 * sinLB2 +
	8 * t2 * sinLB2
) /
(120 * V * V * V * V * Z) * xs * xs * xs * xs * xs -
(1 +
	2 * t2 +
	sinLB2
) /
(6 * V * V * Z) * xs * xs * xs +
	1 / Z * xs;
			L = L + sourceCentralMeridian;

			// Result is built in the source system's geographic unit, then shifted to the
			// destination datum and expressed in the destination's unit.
			ArcPointZ geographicPoint = GeogcsToGeogcs(new ArcPointZ(sourcePoint)
			{
				X = AngularUnit.Radian.ConvertTo(sourceCoordinateSystem.GeographicCoordinateSystem.AngularUnit, L),
				Y = AngularUnit.Radian.ConvertTo(sourceCoordinateSystem.GeographicCoordinateSystem.AngularUnit, B)
			}, sourceCoordinateSystem.GeographicCoordinateSystem, destinationCoordinateSystem);
			geographicPoint.X = sourceCoordinateSystem.GeographicCoordinateSystem.AngularUnit.ConvertTo(destinationCoordinateSystem.AngularUnit, geographicPoint.X);
			geographicPoint.Y = sourceCoordinateSystem.GeographicCoordinateSystem.AngularUnit.ConvertTo(destinationCoordinateSystem.AngularUnit, geographicPoint.Y);

			return geographicPoint;
		}

		/// <summary>
		/// Meridian arc length from the equator to phi: aee times c0·phi plus alternating sine
		/// terms of even multiples of phi, each coefficient divided by its multiple. At phi = 0
		/// every term is zero, so the arc is 0.
		/// </summary>
		private static double MeridS(double phi, double aee, double aj, double bj, double cj, double dj, double ej, double fj, double gj, double hj, double ij) {
			double ps = ij / 16 * Math.Sin(16 * phi);
			ps = ps - hj / 14 * Math.Sin(14 * phi);
			ps = ps + gj / 12 * Math.Sin(12 * phi);
			ps = ps - fj / 10 * Math.Sin(10 * phi);
			ps = ps + ej / 8 * Math.Sin(8 * phi);
			ps = ps - dj / 6 * Math.Sin(6 * phi);
			ps = ps + cj / 4 * Math.Sin(4 * phi);
			ps = ps - bj / 2 * Math.Sin(2 * phi);
			ps = ps + aj * phi;
			ps = aee * ps;
			return ps;
		}
	}
}

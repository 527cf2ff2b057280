using System.Collections.Generic;
using Aid.GeoInfo;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Provides utility methods for performing geographic and projection-based operations.
    /// </summary>
    public class GeoUtility
    {
        /// <summary>
        /// Validates that all <see cref="GeoPoint"/> instances in the specified list
        /// contain valid geodetic latitude and longitude coordinates.
        /// </summary>
        /// <param name="geoPoints">
        /// A list of <see cref="GeoPoint"/> objects to be validated.
        /// Each <see cref="GeoPoint"/> is expected to have a <c>LatLonPoint</c>
        /// that describes geodetic coordinates in degrees.
        /// </param>
        /// <returns>
        /// <c>true</c> if all points are considered valid geodetic coordinates
        /// (latitude in [-90, 90], longitude in [-180, 180], and no NaN or Infinity values);
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool ValidateAsLatLonPoints(List<GeoPoint> geoPoints)
        {
            // A null or empty list counts as invalid, so callers cannot store an empty geometry
            // through this check.
            if(geoPoints == null || geoPoints.Count == 0)
            {
                return false;
            }

            bool isValid = true;

            for (int i = 0; i < geoPoints.Count; i++)
            {
                var latitude = geoPoints[i].LatLonPoint.Lat;
                var longitude = geoPoints[i].LatLonPoint.Lon;
                // Altitude is checked only for NaN and Infinity; any finite altitude, negative or
                // large, passes.
                var altitude = geoPoints[i].LatLonPoint.Z;

                // Invalid check (NaN, Infinity)
                if (double.IsNaN(latitude) || double.IsNaN(longitude) || double.IsNaN(altitude))
                {
                    isValid = false;
                    // The first bad point stops the scan, so the result says nothing about which
                    // point or how many failed.
                    break;
                }
                if (double.IsInfinity(latitude) || double.IsInfinity(longitude) || double.IsInfinity(altitude))
                {
                    isValid = false;
                    break;
                }

                // Range check
                if (!(-90.0 <= latitude && latitude <= 90.0))
                {
                    isValid = false;
                    break;
                }
                // Both ends of the range are inclusive, so a longitude of exactly -180 or 180
                // passes.
                if (!(-180.0 <= longitude && longitude <= 180.0))
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }

    }
}

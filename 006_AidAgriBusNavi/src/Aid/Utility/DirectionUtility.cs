/*
 * Converts headings between a UTM grid direction and a WGS84 direction by correcting for grid
 * convergence, the angle between grid north and true north at a point. Both conversions subtract
 * the convergence, which comes from the point's latitude and its longitude offset from the zone's
 * reference meridian, then fold the result into a fixed range with the sign reversed. Every method
 * catches all exceptions and falls back to the input direction, or to 0 for the reference-line
 * overloads.
 */
using Aid.AgriBusNavi;
using Aid.GeoInfo;
using System;
using Math = System.Math;

#nullable enable
namespace Aid.Utility
{
    public static class DirectionUtility
    {
        public static double CalDirectionWgs84(RefLineItem refLine)
        {
            try
            {
                // Any exception, including one from a null refLine, yields 0.
                return CalDirectionWgs84(refLine.TrimmedRefDirection, refLine.TrimmedRefPoint);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        [Obsolete]
        public static double CalDirectionWgs84(AgriBusConnect.RefLineItemPropsDocument refLine, UtmZone zone)
        {
            try
            {
                var refUtmPoint = new UtmPoint(refLine.RefPointTrimX, refLine.RefPointTrimY, refLine.RefPointTrimZ, zone);
                return CalDirectionWgs84((float)refLine.RefDirectionTrim, refUtmPoint);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static double CalDirectionWgs84(float utmDirection, UtmPoint? utmPoint)
        {
            try
            {
                if (!utmPoint.HasValue)
                {
                    // Without a point no convergence can be computed, so the UTM value is returned
                    // unchanged.
                    return utmDirection;
                }

                var gridConvergenceDegree = (float)CalGridConvergenceDegree(utmPoint);
                var angle = utmDirection - gridConvergenceDegree;
                angle = (angle + 360) % 360;
                // Example: a UTM direction of 90 with a convergence of 1.5 gives 88.5, then 271.5.
                // For differences above -360 the result lies in (0, 360], and a difference of 0
                // becomes 360.
                angle = 360 - angle;
                return angle;
            }
            catch (Exception)
            {
                return utmDirection;
            }
        }

        public static double CalDirectionUtm(float wgs84, UtmPoint? utmPoint)
        {
            try
            {
                if (!utmPoint.HasValue)
                {
                    return wgs84;
                }

                var gridConvergenceDegree = (float)CalGridConvergenceDegree(utmPoint);
                var angle = wgs84 - gridConvergenceDegree;
                angle = (angle + 360) % 360;
                // -180～180の表現に変換
                angle = (angle > 180) ? (360 - angle) : (angle * -1);
                return angle;
            }
            catch (Exception)
            {
                return wgs84;
            }
        }

        private static double CalGridConvergenceDegree(UtmPoint? utmPoint)
        {
            try
            {
                if (!utmPoint.HasValue)
                {
                    return 0;
                }

                var latLon = utmPoint.Value.ToLatLonPoint();
                var lon = latLon.Lon * Math.PI / 180;
                var zoneLongitude = utmPoint.Value.Zone.RefLon * Math.PI / 180;
                var latitude = latLon.Lat * Math.PI / 180;
                // Computes atan(tan(lon offset) · sin(lat)). Example: at latitude 30° and 3° east
                // of the zone meridian, tan 3° ≈ 0.0524, times 0.5 gives 0.0262, and atan gives
                // about 1.50°. Points east of the meridian give positive values, and points on the
                // equator give zero.
                return Math.Atan(Math.Tan(lon - zoneLongitude) * Math.Sin(latitude)) * 180 / Math.PI;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}

/*
 * Holds the radians-to-degrees factor; multiplying π/2 by it gives 90.
 */
namespace Aid.AgriBusCore
{
    public static class GnssConst
    {
        public const double RadiansToDegree = 180.0 / System.Math.PI;
    }
}

/*
 * Returns the attribute value of the shape point nearest to the query point, or 0 when the shape
 * reports no nearest point. The method is virtual so BilinearInterpolator can fall back to it.
 */
using System;
using System.Runtime.Serialization;

namespace Aid.GeoInfo
{
    [DataContract]
    public class NearestNeighborInterpolator : IInterpolator
    {
        public virtual Double Interpolate(Shape shape, UtmPoint point, NumericAttributeInfo numericAttributeInfo)
        {
            if (shape == null) { throw new ArgumentNullException("shape"); }
            if (numericAttributeInfo == null) { throw new ArgumentNullException("numericAttributeInfo"); }

            var returnValue = default(Double);

            var neighborPoint = shape.GetNearestPoint(point);
            if (neighborPoint != null)
            {
                returnValue = shape.GetNumericAttributeValue(neighborPoint, numericAttributeInfo);
            }
            return returnValue;
        }
    }
}

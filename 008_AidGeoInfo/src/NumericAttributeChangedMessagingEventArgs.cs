/*
 * Event data describing one numeric attribute of a geo point changing, carrying the point, the
 * attribute's description and the new and previous values, all fixed once constructed.
 */
using System;

namespace Aid.GeoInfo
{
    public class NumericAttributeChangedMessagingEventArgs : MessagingEventArgs
    {
        public GeoPoint GeoPoint { get; private set; }
        public NumericAttributeInfo NumericAttributeInfo { get; private set; }
        public Single Value { get; private set; }
        public Single LastValue { get; private set; }
        public NumericAttributeChangedMessagingEventArgs(GeoPoint geoPoint, NumericAttributeInfo info, Single val, Single lastVal)
            : base()
        {
            this.GeoPoint = geoPoint;
            this.NumericAttributeInfo = info;
            this.Value = val;
            this.LastValue = lastVal;
        }
    }
}

/*
 * Event data for PointChanged, holding the UTM position after and before the change, both fixed at
 * construction.
 */
namespace Aid.GeoInfo
{
    public class GeoPointPositionChangedMessagingEventArgs : MessagingEventArgs
    {
        public UtmPoint UtmPoint { get; private set; }
        public UtmPoint LastUtmPoint { get; private set; }
        public GeoPointPositionChangedMessagingEventArgs(UtmPoint utmPoint, UtmPoint lastUtmPoint)
            : base()
        {
            this.UtmPoint = utmPoint;
            this.LastUtmPoint = lastUtmPoint;
        }
    }
}

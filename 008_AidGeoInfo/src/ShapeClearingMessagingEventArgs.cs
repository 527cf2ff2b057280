/*
 * Event data with no fields, signalling only that a shape is being cleared.
 */
namespace Aid.GeoInfo
{
    public class ShapeClearingMessagingEventArgs : MessagingEventArgs
    {
        public ShapeClearingMessagingEventArgs()
            : base()
        {

        }
    }
}

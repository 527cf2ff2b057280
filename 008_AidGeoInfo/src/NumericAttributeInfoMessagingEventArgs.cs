/*
 * Event data that carries one attribute description, fixed at construction.
 */
namespace Aid.GeoInfo
{
    public class NumericAttributeInfoMessagingEventArgs : MessagingEventArgs
    {
        public NumericAttributeInfo NumericAttributeInfo { get; private set; }
        public NumericAttributeInfoMessagingEventArgs(NumericAttributeInfo numericAttributeInfo)
            : base()
        {
            this.NumericAttributeInfo = numericAttributeInfo;
        }
    }
}

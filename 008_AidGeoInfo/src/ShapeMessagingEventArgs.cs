/*
 * Event data carrying a Points shape and an index, both fixed at construction.
 */
using System;

namespace Aid.GeoInfo
{
    public class ShapeMessagingEventArgs : MessagingEventArgs
    {
        public Int32 Index { get; private set; }
        public Points Shape { get; private set; }
        public ShapeMessagingEventArgs(Int32 index, Points shape)
            : base()
        {
            this.Index = index;
            this.Shape = shape;
        }
    }
}

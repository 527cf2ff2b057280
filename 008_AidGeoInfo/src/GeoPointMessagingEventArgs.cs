/*
 * Carries one geo point for a messaging event together with its index, the attribute descriptions
 * keyed by name and the attribute values keyed by description. The constructor stores the
 * references it is given, and the setters are private.
 */
using System;
using System.Collections.Generic;

namespace Aid.GeoInfo
{
    public class GeoPointMessagingEventArgs : MessagingEventArgs
    {
        public GeoPoint Point { get; private set; }
        public int Index { get; private set; }
        public Dictionary<String, NumericAttributeInfo> AttributeInfo { get; private set; }
        public Dictionary<NumericAttributeInfo, Single> Attributes { get; private set; }
        public GeoPointMessagingEventArgs(Int32 index, GeoPoint point, Dictionary<String, NumericAttributeInfo> attrInfo, Dictionary<NumericAttributeInfo, Single> attr)
            : base()
        {
            this.Index = index;
            this.Point = point;
            this.AttributeInfo = attrInfo;
            this.Attributes = attr;
        }
    }
}

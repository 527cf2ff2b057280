/*
 * Carries a GeoInfoItem and an integer index as read-only event data, both fixed at construction.
 */
using System;

namespace Aid.AgriBusNavi
{
    public class GeoInfoItemEventArgs : EventArgs
    {
        public GeoInfoItem Item { get; private set; }
        public int Index { get; private set; }
        public GeoInfoItemEventArgs(GeoInfoItem item, int index)
        {
            Item = item;
            Index = index;
        }
    }
}

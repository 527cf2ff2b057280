/*
 * Common abstract base for this namespace's event data; only subclasses can construct it.
 */
using System;

namespace Aid.GeoInfo
{
    public abstract class MessagingEventArgs : EventArgs
    {
        protected MessagingEventArgs()
        {

        }
    }
}

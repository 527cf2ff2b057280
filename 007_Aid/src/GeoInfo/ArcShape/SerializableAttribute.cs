/*
 * Empty marker attribute; within this namespace, [Serializable] on the enums binds to it rather
 * than to System's.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public class SerializableAttribute : Attribute
	{
		public SerializableAttribute()
		{
		}
	}
}

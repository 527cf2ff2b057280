/*
 * Event data holding one GeoInfoModule field, fixed at construction.
 */
using System;

using Aid.GeoInfo;

namespace Aid.AgriBusNavi
{
	public class FieldEventArgs : EventArgs
	{
		public GeoInfoModule Field { get; private set; }

		public FieldEventArgs(GeoInfoModule field)
		{
			Field = field;
		}
	}
}

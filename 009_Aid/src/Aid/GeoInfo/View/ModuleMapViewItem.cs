/*
 * Wraps one GeoInfoModule for the map view item lists and rejects a null module.
 */
using System;

namespace Aid.GeoInfo.View
{
	public class ModuleMapViewItem
	{
		public GeoInfoModule Module { get; private set; }
		public ModuleMapViewItem(GeoInfoModule mod)
		{
			if (mod == null) throw new ArgumentNullException("");
			this.Module = mod;
		}
	}
}

/*
 * Combinable graphics context option bits; setting both gives 0x03.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum GraphicsContextOptions : int
	{
		Transparent = 0x01,
		UseLineColour = 0x02
	}
}

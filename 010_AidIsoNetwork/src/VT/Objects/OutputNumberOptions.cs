/*
 * Combinable output number display bits; setting all four gives 0x0F.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum OutputNumberOptions : int
	{
		Transparent = 0x01,
		DisplayLeadingZeros = 0x02,
		DisplayZeroAsBlank = 0x04,
		Truncate = 0x08
	}
}

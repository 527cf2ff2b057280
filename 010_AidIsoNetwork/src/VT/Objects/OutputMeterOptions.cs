/*
 * Combinable output meter option bits; DrawArc with DrawTicks gives 0x05.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum OutputMeterOptions : int
	{
		DrawArc = 0x01,
		DrawBorder = 0x02,
		DrawTicks = 0x04,
		DeflectionDirection = 0x08
	}
}

/*
 * Combinable button option bits; for example, LatchableOrMomentary with Disabled gives 0x01 | 0x10
 * = 0x11.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum ButtonOptions : int
	{
		LatchableOrMomentary = 0x01,
		CurrrentButtonStateForLatchableButtons = 0x02,
		SuppressBorder = 0x04,
		TransparentBackground = 0x08,
		Disabled = 0x10,
		NoBorder = 0x20
	}
}

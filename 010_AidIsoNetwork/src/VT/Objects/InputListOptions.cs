/*
 * Combinable input list option bits; Enabled with RealTimeDataInput gives 0x03.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum InputListOptions : int
	{
		Enabled = 0x01,
		RealTimeDataInput = 0x02
	}
}

/*
 * Combinable input string option bits; AutoWrap with WrapOnHyphen gives 0x06.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum InputStringOptions : int
	{
		Transparent = 0x01,
		AutoWrap = 0x02,
		WrapOnHyphen = 0x04
	}
}

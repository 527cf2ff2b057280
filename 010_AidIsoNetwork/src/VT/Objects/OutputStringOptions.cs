/*
 * Combinable output string option bits; Transparent with AutoWrap gives 0x03.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum OutputStringOptions : int
	{
		Transparent = 0x01,
		AutoWrap = 0x02,
		WrapOnHyphen = 0x04
	}
}

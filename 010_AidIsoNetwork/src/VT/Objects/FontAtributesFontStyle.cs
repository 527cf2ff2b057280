/*
 * Combinable font style bits, so Bold with Italic gives 0x09; NormalText is 0, so
 * HasFlag(NormalText) is true for every value.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum FontAtributesFontStyle : int
	{
		NormalText = 0x00,
		Bold = 0x01,
		CrossedOut = 0x02,
		Underlined = 0x04,
		Italic = 0x08,
		Inverted = 0x10,
		FlashingBetweenInverted = 0x20,
		FlashBothTheBackgroundAndTheForeground = 0x40,
		ProportionalFontRendering = 0x80
	}
}

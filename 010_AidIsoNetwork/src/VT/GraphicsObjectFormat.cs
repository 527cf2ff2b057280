/*
 * Codes for a graphic's colour depth: monochrome, 4-bit or 8-bit colour.
 */
namespace Aid.IsoNetwork.VT
{
	public enum GraphicsObjectFormat : int
	{
		Monochrome = 0x00,
		FourBitColour = 0x01,
		EightBitColour = 0x02
	}
}

using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum PictureGraphicObjectOptions : int
	{
		/// <summary>
		/// Bits combine; 0x05 is transparent and run-length encoded.
		/// </summary>
		Transparent = 0x01,
		Flashing = 0x02, //Even if this bit is set the picture may be displayed in the solid(non - flashing) state
		RunLengthEncoded = 0x04
	}
}

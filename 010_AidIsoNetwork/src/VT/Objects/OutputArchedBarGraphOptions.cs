using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum OutputArchedBarGraphOptions : int
	{
		/// <summary>
		/// Bits combine; for example, 0x03 draws the border and the target line. Zero means no
		/// options.
		/// </summary>
		None = 0x00,
		DrawBoarder = 0x01,
		DrawATargetLine = 0x02, //"draw target line” as specified in Figure 83.
		Undefined = 0x04, //"Undefined” in Figure 113 and Figure 114.
		BarGraphTypeNotFilled = 0x08, //"Bar graph type not filled” as specified in Figure 113 and Figure 114
		DeflectionClockwise = 0x10
	}
}

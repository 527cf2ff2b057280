using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum OutputLinearBarGraphOptions : int
	{
		/// <summary>
		/// Bits combine; 0x30 is horizontal and growing positive. Zero means no options.
		/// </summary>
		None = 0x00,
		DrawBoarder = 0x01,
		DrawTargetLine = 0x02, //" draw target line” as specified in Figure 79
		DrawTicks = 0x04, //”draw ticks” as specified in Figure 79
		BarGraphTypeNotFilled = 0x08, //"Bar graph type not filled” as specified in Figure 79
		AxisOrientationHorizontal = 0x10,
		DirectionGrowsPositive = 0x20,
	}
}

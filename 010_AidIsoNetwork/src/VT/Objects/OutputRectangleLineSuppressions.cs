/*
 * Each bit hides one rectangle side; 0 keeps all four sides, and 0x0F hides them all.
 */
using System;

namespace Aid.IsoNetwork.VT.Objects
{
	[Flags]
	public enum OutputRectangleLineSuppressions : int
	{
		ClosedRectangle = 0x00,
		SupressTopLine = 0x01,
		SupressRightSideLine = 0x02,
		SupressBottomLine = 0x04,
		SupressLeftSideLine = 0x08
	}
}

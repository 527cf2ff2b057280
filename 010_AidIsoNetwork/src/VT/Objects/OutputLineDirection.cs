namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// The output line direction field specifies whether the line is drawn from the top left of the object reference
	/// point (OP) to the bottom right (= 0) or from the bottom left of the OP to the top right (= 1).
	/// </summary>
	public enum OutputLineDirection : int
	{
		/// <summary>
		/// Only 0 and 1 are defined, selecting which diagonal of the object is drawn.
		/// </summary>
		FromTopLeftToBottomRight = 0,
		FromBottomLeftToTopRight = 1
	}
}

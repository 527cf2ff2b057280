namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// This byte value specifies what type of fill is used (none, use line colour, use specified colour, or use
	/// specified pattern).
	/// </summary>
	public enum FillAttributesFillType : int
	{
		/// <summary>
		/// Not flags: exactly one value applies, from 0 to 3.
		/// </summary>
		NoFill = 0,
		FillWithLineColour = 1,
		FillWithSpecifiedColourInFillColourAttribute = 2,
		FillWithPatternGivenByFillPatternAttribute = 3
	}
}

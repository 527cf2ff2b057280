namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// The output ellipse type field specifies how the ellipse is defined and the type of ellipse being output. For
	/// further information see Figure 99.
	/// </summary>
	public enum OutputEllipseType : int
	{
		/// <summary>
		/// Not flags: exactly one of the values 0 to 3 applies.
		/// </summary>
		ClosedEllipse = 0,
		OpenEllipseDefinedByStartEndAngles = 1,
		ClosedEllipseSegment = 2,
		ClosedEllipseSection = 3
	}
}

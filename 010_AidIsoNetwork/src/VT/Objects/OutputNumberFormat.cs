namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// "Number format:
	///		0 = Use fixed format decimal display.
	///		1 = Use exponential format.
	///	2-3 = Reserved—do not use."
	/// </summary>
	public enum OutputNumberFormat : int
	{
		/// <summary>
		/// Values 2 and 3 are reserved and have no member.
		/// </summary>
		UseFixedFormatDecimalDisplay = 0,
		UseExponentialFormat = 1
	}
}

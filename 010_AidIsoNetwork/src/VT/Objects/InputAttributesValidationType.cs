namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// "Validation type:
	/// 00 = valid character is listed.
	/// 01 = invalid character is listed.
	/// 10-11 = reserved.”
	/// </summary>
	public enum InputAttributesValidationType : int
	{
		/// <summary>
		/// Values 2 and 3 are reserved and have no member.
		/// </summary>
		ValidCharacterIsListed = 0x00,
		InvalidCharacterIsListed = 0x01
	}
}

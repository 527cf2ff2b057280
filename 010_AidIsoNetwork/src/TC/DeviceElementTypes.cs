namespace Aid.IsoNetwork.TC
{
	/// <summary>
	/// This refers to classifying which type of device element an object is.
	/// Values are:
	/// -	0: reserved
	/// -	1: Device
	/// -	2: Function
	/// -	3: Bin
	/// -	4: Section
	/// -	5: Unit
	/// -	6: Connector
	/// -	7: NavigationReferences
	/// </summary>
	public enum DeviceElementTypes : int
	{
		/// <summary>
		/// Zero is reserved and has no member, so a cast from 0 gives an unnamed value.
		/// </summary>
		Device = 1,
		Function = 2,
		Bin = 3,
		Section = 4,
		Unit = 5,
		Connector = 6,
		NavigationReferences = 7
	}
}

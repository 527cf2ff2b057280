/*
 * One sender on the bus: its port, source address, raw name and latest decoded values keyed by
 * SPN.
 */
namespace Aid.IsoNetwork {
	using System.Collections.Generic;

	public class IsoCF {
		#region public things

		public int port;
		public byte address;
		public long name_raw;
		public Dictionary<int, IsoSpnValue> spnValueTable = new Dictionary<int, IsoSpnValue>();
		#endregion // public things
	}
}

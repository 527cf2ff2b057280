/*
 * Metadata and layout of one SPN; startingPos is a bit offset into the payload, and mask keeps
 * length low bits.
 */
namespace Aid.IsoNetwork {
	public class IsoSpnProperty {
		#region public things

		public int spn;
		public string name;
		public string slotIdentifier;
		public string description;
		public string document;
		public string spnType;
		public int pgn;
		public int slot;
		public int startingPos;
		public int length;
		public long mask;
		#endregion // public things
	}
}

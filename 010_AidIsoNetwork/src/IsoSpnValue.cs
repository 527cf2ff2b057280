/*
 * Latest decoded value of one SPN, linked to its layout.
 */
namespace Aid.IsoNetwork {
	public class IsoSpnValue {
		#region public things

		public int timestamp;
		public IsoSpnProperty spnProperty;
		public long value;
		#endregion // public things
	}
}

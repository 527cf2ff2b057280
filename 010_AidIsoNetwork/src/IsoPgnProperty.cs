/*
 * One parameter group: label, acronym, rate and the list of SPN layouts decoded from its frames.
 */
namespace Aid.IsoNetwork {
	using System.Collections.Generic;

	public class IsoPgnProperty {
		#region public things

		public List<IsoSpnProperty> spnPropertyTable = new List<IsoSpnProperty>();
		public string parameterGroupLabel;
		public string transmissionRate;
		public string acronym;

		#endregion // public things
	}
}

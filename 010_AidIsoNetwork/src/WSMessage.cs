/*
 * Working-set data message whose buffer holds 8 * 28 = 224 bytes.
 */
namespace Aid.IsoNetwork {
	public class WSMessage : IsoMessage {
		#region public things

		public byte SourceAddress { get; set; }
		public byte WSIdentifier { get; set; }
		public uint StartPos { get; set; }
		public uint TransferDataSize { get; set; }
		public uint TransferActualDataSize { get; set; }
		public uint RemainingDataSize { get; set; }
		/// <summary>
		/// True when DataSize differs from TransferActualDataSize, e.g. 300 against 224; WSProxy
		/// then collects the message as a fragment.
		/// </summary>
		public bool IsFragemnt { get { return !( DataSize == TransferActualDataSize ); } }
		#endregion // public things

		#region const things

		public const int IsoWSDataRawDataLength = 8 * 28;
		#endregion // const things

		public WSMessage()
			: base( IsoWSDataRawDataLength ) {
		}
	}
}

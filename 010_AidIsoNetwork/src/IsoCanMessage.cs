/*
 * One received CAN frame: timestamp, port, header fields, and the payload both packed in longdata
 * and as eight bytes.
 */
namespace Aid.IsoNetwork {
	public class IsoCanMessage {
		#region public things

		public uint timestamp;
		public byte port;
		public byte pri;
		public int pgn;
		public byte da;
		public byte sa;
		public byte dlc;
		public long longdata;
		public byte[] bytedata = new byte[ImplementMessage.SingleCanDataBufferSize];
		#endregion // public things
	}
}

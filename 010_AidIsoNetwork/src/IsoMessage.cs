/*
 * Base for message types; the sized constructor allocates BinaryData once, while the parameterless
 * one leaves it null.
 */
namespace Aid.IsoNetwork {
	public abstract class IsoMessage {
		public virtual int DataSize { get; set; }
		public byte[] BinaryData { get; private set; }

		protected IsoMessage() {
		}

		protected IsoMessage( int binaryDataSize ) {
			BinaryData = new byte[binaryDataSize];
		}
	}
}

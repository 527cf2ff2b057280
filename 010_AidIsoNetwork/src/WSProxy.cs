/*
 * Base for working-set proxies, which sends each message to the subclass's DecodeMessage, either
 * directly or through FragmentData. FragmentData is shared across calls. A piece with StartPos 0
 * clears it, and each piece appends its bytes. The piece with RemainingDataSize 0 decodes
 * everything gathered.
 */
namespace Aid.IsoNetwork {
	using System.Collections.Generic;

	public abstract class WSProxy {
		#region public things

		public List<byte> FragmentData { get; } = new List<byte>();
		public TPCtsMessage TPCtsMessage { get; } = new TPCtsMessage();
		public ImplementMessage ImplementMessage { get; } = new ImplementMessage();
		public WSMessage WSMessage { get; } = new WSMessage();

		/// <summary>
		/// Messages that are neither ImplementMessage nor WSMessage return null.
		/// </summary>
		public IsoMessage HandleMessage( IsoMessage msg ) {
			IsoMessage retMsg = null;
			if( msg is ImplementMessage ) {
				retMsg = DecodeMessage( msg.BinaryData, msg.DataSize );
			}
			else if( msg is WSMessage ) {
				WSMessage wsMsg = ( WSMessage )msg;
				if( wsMsg.IsFragemnt ) {
					retMsg = HandleFragmentMessage( wsMsg );
				}
				else {
					retMsg = DecodeMessage( msg.BinaryData, msg.DataSize );
				}
			}
			return retMsg;
		}
		#endregion // public things

		private IsoMessage HandleFragmentMessage( WSMessage wsdMsg ) {
			IsoMessage retMsg = null;
			if( wsdMsg.StartPos == 0 )
				FragmentData.Clear();

			// Pieces are appended in arrival order, since StartPos is only tested for zero.
			// TransferActualDataSize must not exceed BinaryData's 224 bytes.
			for( int i = 0; i < wsdMsg.TransferActualDataSize; i++ ) {
				FragmentData.Add( wsdMsg.BinaryData[ i ] );
			}

			// Decodes once all bytes have arrived; until then the clear-to-send message is
			// returned to ask for more.
			if( wsdMsg.RemainingDataSize == 0 ) {
				retMsg = DecodeFragmentMessage();
			}
			else {
				retMsg = TPCtsMessage;
			}
			return retMsg;
		}

		/// <summary>
		/// Copies the gathered bytes so DecodeMessage gets an array sized exactly to them.
		/// </summary>
		private IsoMessage DecodeFragmentMessage() {
			byte[] decodeData = new byte[ FragmentData.Count ];
			for( int i = 0; i < FragmentData.Count; i++ ) {
				decodeData[ i ] = FragmentData[ i ];
			}
			return DecodeMessage( decodeData, decodeData.Length );
		}
		public abstract IsoMessage DecodeMessage( byte[] binaryData, int dataSize );
	}
}

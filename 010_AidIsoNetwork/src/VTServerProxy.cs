namespace Aid.IsoNetwork {
	using System.Collections.Generic;
	using System.IO;


	public class VTServerProxy {

		Dictionary<int, WSProxy> WSDictionaryByAddress { get; } = new Dictionary<int, WSProxy>();

		public VTWSProxy VTWSProxy { get; } = new VTWSProxy();


		/// <summary>
		/// Returns the reply message, or null when nothing handles it. Frame messages go to the
		/// working set registered under their source address, and to none when no such one is.
		/// </summary>
		public IsoMessage HandleMessage( IsoMessage msg ) {
			WSProxy targetWS = null;
			if( msg is ImplementMessage ) {
				ImplementMessage impMsg = ( ImplementMessage )msg;
				if( !WSDictionaryByAddress.TryGetValue( impMsg.SourceAddress, out targetWS ) )
					targetWS = null;
			}
			else if( msg is WSMessage ) {
				targetWS = VTWSProxy;
			}

			IsoMessage retMsg = null;

			if( targetWS != null ) {
				retMsg = targetWS.HandleMessage( msg );
			}

			return retMsg;

		}

		/// <summary>
		/// Reads the whole stream into memory before decoding, since the pool is decoded from one
		/// byte array.
		/// </summary>
		public void LoadObjectPoolFrom( Stream stream ) {
			byte[] binaryData;
			using( MemoryStream memoryStream = new MemoryStream() ) {
				stream.CopyTo( memoryStream );
				binaryData = memoryStream.ToArray();
			}
			DeserializedFrom( binaryData );
		}

		protected void DeserializedFrom( byte[] objPoolBin ) {
			VTWSProxy.DecodeObjectPool( objPoolBin, false );
		}
	}
}

/*
 * Keeps one VTObjectPool for the proxy's life and fills it from object pool transfers. Received
 * messages count only when their first byte is the transfer command.
 * VTServerProxy.LoadObjectPoolFrom calls DecodeObjectPool directly.
 */
namespace Aid.IsoNetwork {
	using System.Collections.Generic;
	using Aid.IsoNetwork.VT;
	using Aid.IsoNetwork.VT.Objects;

	public class VTWSProxy : WSProxy {

		public VTObjectPool ObjectPool { get; } = new VTObjectPool();
		public override IsoMessage DecodeMessage( byte[] binaryData, int dataSize ) {

			IsoMessage retMsg = null;

			if( binaryData[ 0 ] == ( byte )VTMessage.VTCommandEnum.OP_TRANSFER ) {
				// Only the dataSize bytes received belong to the pool.
				retMsg = DecodeObjectPool( binaryData[ ..dataSize ], true );
			}
			return retMsg;
		}

		/// <summary>
		/// ignoreFirstByteAsCommand is true for received transfers, which start with a command
		/// byte, and false for a loaded pool file.
		/// </summary>
		public IsoMessage DecodeObjectPool( byte[] binaryData, bool ignoreFirstByteAsCommand ) {
			IsoMessage retMsg = null;
			ObjectPool.DeserializeFrom( binaryData, ignoreFirstByteAsCommand );

			foreach( VTObject o in ObjectPool.ObjectPoolArray ) {
				var bin = new List<byte>();
				o.AppendBinaryData( bin );
				var str = "";
				foreach( var b in bin ) {
					str += b.ToString() + " ";
				}
			}
			foreach( ValidationResult result in ObjectPool.DeseralizationResultArray ) {
			}
			return retMsg;
		}
	}
}

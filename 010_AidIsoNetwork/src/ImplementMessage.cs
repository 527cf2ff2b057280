namespace Aid.IsoNetwork {
	public class ImplementMessage : IsoMessage {
		public byte Priority { get; set; }
		public uint Pgn { get; set; }
		public byte SourceAddress { get; set; }
		public byte DestinationAddress { get; set; }
		public uint CanId {
			get {
				// Priority sits in bits 26 to 28; anything above three bits is dropped.
				uint calculatedId = ( ( uint )Priority & 0x07 ) << 26; // Priority
				calculatedId |= Pgn << 8; // PDU-F, PDU-S, DP, EDP
				calculatedId |= ( uint )SourceAddress;
				// A PDU format below 0xF0 leaves the group number's low byte free, so that byte
				// carries the destination address.
				if( ( ( Pgn >> 8 ) & 0xFF ) < 0xF0 )  // Check PDU-F(byte2) zone
					calculatedId |= ( ( uint )DestinationAddress ) << 8;
				return calculatedId;
			}
			set {
				Priority = ( byte )( ( value >> 26 ) & 0x07 );
				SourceAddress = ( byte )( value & 0xFF );
				// Eighteen bits above the source address hold the group number and, for low
				// groups, the destination.
				uint pdu = ( value >> 8 ) & 0x3FFFF;
				if( ( ( pdu >> 8 ) & 0xFF ) < 0xF0 ) { // Check PDU-F(byte2) zone
					DestinationAddress = ( byte )( pdu & 0xFF );
					// Low byte is cleared so the group number matches the form with no destination
					// in it.
					Pgn = pdu & 0x3FF00;
				}
				else {
					// Groups at 0xF000 and above have no destination byte, so the global address
					// is assumed.
					DestinationAddress = IsoNetworkProxy.IsoAddressGlobal;
					Pgn = pdu;
				}
			}
		}

		public ImplementMessage()
			: base( SingleCanDataBufferSize ) {
		}
		#region const things

		/// <summary>
		/// A single frame carries at most eight data bytes.
		/// </summary>
		public const byte SingleCanDataBufferSize = 8;
		#endregion // const things
	}
}

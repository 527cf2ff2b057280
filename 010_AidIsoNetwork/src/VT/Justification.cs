/*
 * Packs alignment into one byte, with horizontal in bits 0-1 and vertical in bits 2-3. Right
 * (0b10) and Bottom (0b10) give 0b10 | 0b1000 = 0x0A. The setter throws on any value with bits 4-7
 * set.
 */
namespace Aid.IsoNetwork.VT {
	using System;

	public class Justification {
		public HorizontalValue Horizontal { get; set; }
		public VerticalValue Vertical { get; set; }
		public byte Value {
			get { return ( byte )( ( ( byte )Horizontal ) | ( ( ( byte )Vertical ) << 2 ) ); }
			set {
				if( ( value & 0xF0 ) != 0 )
					throw new ArgumentOutOfRangeException();
				Horizontal = ( HorizontalValue )( ( value >> 0 ) & 0x03 );
				Vertical = ( VerticalValue )( ( value >> 2 ) & 0x03 );
			}
		}

		public enum HorizontalValue {
			PositionLeft = 0b00,
			PositionMiddle = 0b01,
			PositionRight = 0b10,
			Reserved = 0b11
		}

		public enum VerticalValue {
			PositionTop = 0b00,
			PositionMiddle = 0b01,
			PositionBottom = 0b10,
			Reserved = 0b11
		}
	};
}

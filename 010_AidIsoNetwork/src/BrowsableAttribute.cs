/*
 * Custom attribute holding one boolean flag set by its constructor.
 */
namespace Aid.IsoNetwork {
	using System;

	public class BrowsableAttribute : Attribute {
		public bool Browsable { get; set; }

		public BrowsableAttribute( bool browsable ) {
			Browsable = browsable;
		}
	}
}

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// Values 0, 1, 2, 4, 5, 7 are derived from different parts of the ISO8859 specification
	/// 
	/// Values 248 to 254 are available to manufacturers to define how to handle specific non - standard character sets
	/// 
	/// Value 255 is available to manufacturers to define how to handle specific non -standard character sets in a way defined in the label
	/// </summary>
	public enum FontAttributeFontType : int
	{
		/// <summary>
		/// Values 3 and 6 have no member, so casts from them produce unnamed values.
		/// </summary>
		Iso_8859_1_Iso_Latin_1_ = 0x00,
		Iso_8859_15_Iso_Latin_9 = 0x01,
		Iso_8859_2_Iso_Latin_2_a = 0x02,
		Iso_8859_4_Iso_Latin_4_a = 0x04,
		Iso_8859_5_Cyrillica_a = 0x05,
		Iso_8859_7_Greeka_a = 0x07,
		/// <summary>
		/// 0xF0 to 0xFE are proprietary codes and 0xFF is the label-defined proprietary type.
		/// </summary>
		Proprietary_240_a = 0xF0,
		Proprietary_241_a = 0xF1,
		Proprietary_242_a = 0xF2,
		Proprietary_243_a = 0xF3,
		Proprietary_244_a = 0xF4,
		Proprietary_245_a = 0xF5,
		Proprietary_246_a = 0xF6,
		Proprietary_247_a = 0xF7,
		Proprietary_248_a = 0xF8,
		Proprietary_249_a = 0xF9,
		Proprietary_250_a = 0xFA,
		Proprietary_251_a = 0xFB,
		Proprietary_252_a = 0xFC,
		Proprietary_253_a = 0xFD,
		Proprietary_254_a = 0xFE,
		Proprietary = 0xFF
	}
}

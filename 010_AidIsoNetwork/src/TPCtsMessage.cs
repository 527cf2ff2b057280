namespace Aid.IsoNetwork {
	/// <summary>
	/// TPCM CTS Msg
	/// </summary>
	public class TPCtsMessage : IsoMessage {
	}
}

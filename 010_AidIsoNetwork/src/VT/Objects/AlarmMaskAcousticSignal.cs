/*
 * Acoustic signal codes for an alarm mask, from highest priority (0) to none (3).
 */
namespace Aid.IsoNetwork.VT.Objects
{
	public enum AlarmMaskAcousticSignal : int
	{
		HighestPriority = 0x00,
		MediumPriority = 0x01,
		LowestPriority = 0x02,
		None = 0x03
	}
}

/*
 * Alarm mask priority codes, where a lower number means higher priority.
 */
namespace Aid.IsoNetwork.VT.Objects
{
	public enum AlarmMaskPriority : int
	{
		High = 0x00,
		Medium = 0x01,
		Low = 0x02
	}
}

/*
 * Names numeric RTCM message type codes; CreateFrom uses 1005 to choose a dedicated class.
 */
namespace Aid.Rtcm
{
    public enum MessageTypeEnum
    {
        StationaryAntennaRefPointNoHeightInfo = 1005,
        StationaryAntennaRefPointWithHeightInfo = 1006,
    }
}

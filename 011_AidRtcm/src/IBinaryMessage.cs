/*
 * Exposes a byte buffer and how many of its leading bytes are in use.
 */
namespace Aid.Rtcm
{
    public interface IBinaryMessage
    {
        ushort RawDataLength { get; }
        byte[] BinaryData { get; }
    }
}

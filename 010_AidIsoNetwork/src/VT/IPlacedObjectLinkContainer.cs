/*
 * Exposes, read-only, the placed object link list an implementing object holds.
 */
namespace Aid.IsoNetwork.VT
{
    public interface IPlacedObjectLinkContainer
    {
        PlacedObjectLinkList ObjectList { get; }
    }
}

/*
 * Exposes, read-only, the object link list held by an implementing object.
 */
namespace Aid.IsoNetwork.VT
{
    public interface IObjectLinkContainer
    {
        ObjectLinkList ObjectLinkList { get; }
    }
}

/*
 * Offers the same two choices as FetchMode but numbered the other way, so All is the zero default.
 */
namespace Aid.AgriBusNavi.Sync
{
    public enum ListMode
    {
        All = 0,
        ExcludeDeleteFlaged
    }
}

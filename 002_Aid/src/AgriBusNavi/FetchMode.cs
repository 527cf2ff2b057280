/*
 * Chooses whether fetches skip delete-flagged entries; skipping is the zero default.
 */
namespace Aid.AgriBusNavi
{
    public enum FetchMode
    {
        ExcludeDeleteFlaged = 0,
        All
    }
}

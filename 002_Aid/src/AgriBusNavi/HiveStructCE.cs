namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Zero, so a default value deletes without the geo info file.
    /// </summary>
    public enum DeleteMode
    {
        WithoutGeoInfoFile = 0,
        WithGeoInfoFile
    }
}

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Stored or compared as integers, so keep the existing numeric values and append new plans at
    /// the end.
    /// </summary>
    public enum PlanEnum
    {
        Free = 0,
        Standard,
        FreeTrial,
        Visitor,
        Basic,
        Light,
        FreeWithAd,
        StandardWithAd,
        Premium
    }
}

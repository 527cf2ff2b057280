/*
 * Two delete modes, without and with the geo info file, numbered from 0.
 */
namespace Aid.AgriBusNavi
{
    public enum DeleteMode
    {
        WithoutGeoInfoFile = 0,
        WithGeoInfoFile
    }
}

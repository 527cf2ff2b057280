/*
 * A three-way demo filter; NotConsidered is the zero default.
 */
namespace Aid.AgriBusNavi
{
    public enum ForDemo
    {
        NotConsidered = 0,
        Only,
        Except
    }
}

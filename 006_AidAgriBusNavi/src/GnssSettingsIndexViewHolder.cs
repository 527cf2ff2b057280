using Android.Views;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Row of a saved GNSS setting in the setting lists; its key is the Id of the setting bound to it.
    /// </summary>
    public class GnssSettingsIndexViewHolder : RecyclerViewHolder
    {
        public string Key => BoundString;

        public GnssSettingsIndexViewHolder(View view) : base(view)
        {
        }
    }
}

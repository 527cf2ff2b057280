/*
 * Wraps one inflated row view and looks up the image view and five text views by id, so adapters
 * can fill them without searching again; FindViewById yields null for an id missing from the
 * layout.
 */
using Android.Widget;
using Android.Views;

using AndroidX.RecyclerView.Widget;

namespace Aid.AgriBusNavi
{
	public class FieldRecyclerViewHolder : RecyclerViewHolder
	{
		public FieldRecyclerViewHolder(View view) : base(view)
		{
			ImageView = view.FindViewById<ImageView>(Resource.Id.ImageView);
			TextView1 = view.FindViewById<TextView>(Resource.Id.TextView1);
			TextView2 = view.FindViewById<TextView>(Resource.Id.TextView2);
			TextView3 = view.FindViewById<TextView>(Resource.Id.TextView3);
			TextView4 = view.FindViewById<TextView>(Resource.Id.TextView4);
			TextView5 = view.FindViewById<TextView>(Resource.Id.TextView5);
		}
	}
}

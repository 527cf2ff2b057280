/*
 * Prepares one reference-line row for reuse. The constructor looks up the row's image view and its
 * six text views by their RefLineItem layout IDs and stores them in the properties inherited from
 * RecyclerViewHolder, so that an adapter can fill them when it binds the row.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Aid.AgriBusNavi
{
    public class RefLineRecyclerViewHolder : RecyclerViewHolder
    {
        #region コンストラクタ

        public RefLineRecyclerViewHolder(View view) : base(view)
        {
            // FindViewById returns null for an ID that is absent from the inflated layout, so the
            // view passed in must come from a layout that holds all seven RefLineItem IDs.
            ImageView = view.FindViewById<ImageView>(Resource.Id.RefLineItemImageView);
            TextView1 = view.FindViewById<TextView>(Resource.Id.RefLineItemTextView1);
            TextView2 = view.FindViewById<TextView>(Resource.Id.RefLineItemTextView2);
            TextView3 = view.FindViewById<TextView>(Resource.Id.RefLineItemTextView3);
            TextView4 = view.FindViewById<TextView>(Resource.Id.RefLineItemTextView4);
            TextView5 = view.FindViewById<TextView>(Resource.Id.RefLineItemTextView5);
            TextView6 = view.FindViewById<TextView>(Resource.Id.RefLineItemTextView6);
        }

        #endregion
    }
}

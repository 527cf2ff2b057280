/*
 * Prepares one task-record row for reuse. The constructor looks up the row's image view and its
 * six text views by their Item layout IDs and stores them in the properties inherited from
 * RecyclerViewHolder. OnBindViewHolder in the adapter then fills them.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Aid.AgriBusNavi
{
    public class TaskRecordRecyclerViewHolder : RecyclerViewHolder
    {
        #region コンストラクタ

        public TaskRecordRecyclerViewHolder(View view) : base(view)
        {
            // FindViewById returns null for a missing ID, so the view must come from the
            // task_record_item layout that the adapter inflates.
            ImageView = view.FindViewById<ImageView>(Resource.Id.ItemImageView);
            TextView1 = view.FindViewById<TextView>(Resource.Id.ItemTextView1);
            TextView2 = view.FindViewById<TextView>(Resource.Id.ItemTextView2);
            TextView3 = view.FindViewById<TextView>(Resource.Id.ItemTextView3);
            TextView4 = view.FindViewById<TextView>(Resource.Id.ItemTextView4);
            TextView5 = view.FindViewById<TextView>(Resource.Id.ItemTextView5);
            TextView6 = view.FindViewById<TextView>(Resource.Id.ItemTextView6);
        }

        #endregion
    }
}

using System;

using Android.Graphics;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Base of the app's list rows: the row view, an image and up to six texts, the key of the item
    /// bound to the row and whether the row is selected.
    /// </summary>
    public class RecyclerViewHolder : RecyclerView.ViewHolder
    {
        public View View { get; private set; }
        public ImageView ImageView { get; protected set; }
        public TextView TextView1 { get; protected set; }
        public TextView TextView2 { get; protected set; }
        public TextView TextView3 { get; protected set; }
        public TextView TextView4 { get; protected set; }
        public TextView TextView5 { get; protected set; }
        public TextView TextView6 { get; protected set; }
        public EditText NameEdit { get; protected set; }
        public EditText CaptionEdit { get; protected set; }

        /// <summary>
        /// Key of the bound item; null until the row is bound the first time.
        /// </summary>
        public string BoundString { get; set; }
        public bool IsSelected { get; set; }

        public RecyclerViewHolder(View view) : base(view)
        {
            View = view;
        }

        public void SetTextColor(Color color)
        {
            foreach (var textView in new[] { TextView1, TextView2, TextView3, TextView4, TextView5, TextView6 })
            {
                textView?.SetTextColor(color);
            }
        }
    }

    public class RecyclerViewHolderEventArgs : EventArgs
    {
        public RecyclerViewHolder ViewHolder { get; private set; }

        public RecyclerViewHolderEventArgs(RecyclerViewHolder viewHolder)
        {
            ViewHolder = viewHolder;
        }
    }
}

/*
 * Draws the theme's list divider beneath every visible RecyclerView row. GetItemOffsets reserves a
 * bottom gap under each item equal to the divider's intrinsic height. OnDraw paints the divider
 * into that gap before the rows are drawn.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

namespace Aid.AgriBusNavi
{
	public class RecyclerViewItemDecoration : RecyclerView.ItemDecoration
	{
		private static int[] ATTRS = new int[]
		{
			Android.Resource.Attribute.ListDivider
		};
		private Drawable Divider { get; set; }

		public RecyclerViewItemDecoration(Context context)
		{
			// The drawable is read from the theme, then the TypedArray is recycled as the platform
			// requires.
			TypedArray a = context.ObtainStyledAttributes(ATTRS);
			Divider = a.GetDrawable(0);
			a.Recycle();
		}

		public override void OnDraw(Canvas cValue, RecyclerView parent, RecyclerView.State state)
		{
			base.OnDraw(cValue, parent, state);
			drawVertical(cValue, parent);
		}

		public void drawVertical(Canvas c, RecyclerView parent)
		{
			int left = parent.PaddingLeft;
			int right = parent.Width - parent.PaddingRight;

			int childCount = parent.ChildCount;
			for (int i = 0; i < childCount; i++)
			{
				var child = parent.GetChildAt(i);
				var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
				// For example, a child ending at 200 with bottom margin 4 and a 2-pixel divider
				// gets divider bounds from 204 to 206, spanning the width inside the padding.
				int top = child.Bottom + layoutParams.BottomMargin;
				int bottom = top + Divider.IntrinsicHeight;
				Divider.SetBounds(left, top, right, bottom);
				Divider.Draw(c);
			}
		}

		public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
		{
			outRect.Set(0, 0, 0, Divider.IntrinsicHeight);
		}
	}
}

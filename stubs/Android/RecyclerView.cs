// Stand-in for AndroidX.RecyclerView: the recycler view binds a view holder for every item of its
// adapter (no recycling, nothing scrolls) and rebinds when the adapter reports a change.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
	public class RecyclerView : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal event Action Changed;
			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public virtual int GetItemViewType(int position) => 0;
			public void NotifyDataSetChanged() => Changed?.Invoke();
			/// <summary>
			/// Every notify call here, like NotifyDataSetChanged, drops and rebinds all items; the
			/// AndroidX adapter reports only the given positions, so only those items change.
			/// </summary>
			public void NotifyItemInserted(int position) => Changed?.Invoke();
			public void NotifyItemRemoved(int position) => Changed?.Invoke();
			public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed?.Invoke();
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView) { ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null"); }
			public View ItemView { get; }
			public int LayoutPosition { get; internal set; } = -1;
			public int ItemViewType { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object { }

		public class State : Java.Lang.Object { }

		public abstract class ItemDecoration : Java.Lang.Object
		{
			public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
			public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
		}

		private Adapter _Adapter;
		private LayoutManager _LayoutManager;
		private readonly List<ViewHolder> _Holders = new List<ViewHolder>();

		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// defStyleAttr is ignored here; the AndroidX constructor applies that default style.
		/// </summary>
		public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		public bool NestedScrollingEnabled { get; set; } = true;
		public event EventHandler<Android.Views.View.ScrollChangeEventArgs> ScrollChange;
		public bool HasFixedSize { get; set; }

		public void SetAdapter(Adapter adapter)
		{
			if (_Adapter != null) _Adapter.Changed -= Bind;
			_Adapter = adapter;
			if (_Adapter != null) _Adapter.Changed += Bind;
			Bind();
		}

		public LayoutManager GetLayoutManager() => _LayoutManager;
		public void SetLayoutManager(LayoutManager layout) => _LayoutManager = layout;
		/// <summary>
		/// Does nothing in this stub; the AndroidX RecyclerView scrolls so that the item at the
		/// position is shown.
		/// </summary>
		public void ScrollToPosition(int position) { }
		public int ComputeVerticalScrollRange() => Height;
		/// <summary>
		/// Always 0 here, because nothing scrolls; the AndroidX view asks its layout manager for
		/// the current offset.
		/// </summary>
		public int ComputeVerticalScrollOffset() => 0;
		public int ComputeVerticalScrollExtent() => Height;

		/// <summary>Creates and binds a holder for each item, in order, as the recycler's children.</summary>
		private void Bind()
		{
			RemoveAllViews();
			_Holders.Clear();
			if (_Adapter == null) return;
			for (int position = 0; position < _Adapter.ItemCount; position++)
			{
				int viewType = _Adapter.GetItemViewType(position);
				var holder = _Adapter.OnCreateViewHolder(this, viewType);
				holder.ItemViewType = viewType;
				holder.LayoutPosition = position;
				_Adapter.OnBindViewHolder(holder, position);
				var view = holder.ItemView;
				(view.Parent as ViewGroup)?.RemoveView(view);
				if (!(view.LayoutParameters is LayoutParams))
				{
					view.LayoutParameters = view.LayoutParameters == null ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) : new LayoutParams(view.LayoutParameters);
				}
				_Holders.Add(holder);
				AddView(view);
			}
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Vertical = 1;
		public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
		/// <summary>
		/// reverseLayout is ignored in this stub; LinearLayoutManager lays items out from the end
		/// when it is true.
		/// </summary>
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
		public int Orientation { get; set; }
		/// <summary>
		/// Does nothing here; LinearLayoutManager scrolls the item to the given offset from the
		/// start.
		/// </summary>
		public void ScrollToPositionWithOffset(int position, int offset) { }
	}
}

/*
 * Fragment that holds a RecyclerView and its adapter and passes list operations through to the
 * adapter. Selection state lives in the adapter; the fragment exposes its count and key list and
 * forwards selection-changed events to its own subscribers. The Notify methods do nothing while no
 * adapter is set. The selection members, AddNewItem and RemoveItem read the adapter directly, so
 * it must be assigned first.
 */
using System;
using System.Collections.Generic;

using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

namespace Aid.AgriBusNavi
{
	public class ListFrg : Fragment
	{
		public RecyclerView RecyclerView { get; set; }
		public RecyclerViewAdapter RecyclerViewAdapter { get; protected set; } = null;
		public event EventHandler<RecyclerViewHolderEventArgs> SelectionChanged;
		public int NumOfSelectedItems
		{
			get
			{
				return this.RecyclerViewAdapter.NumOfSelectedItems;
			}
		}
		public List<string> SelectedItemKeyList
		{
			get { return this.RecyclerViewAdapter.SelectedItemKeyList; }
		}

		public ListFrg():base()
		{
		}

		/// <summary>
		/// Constructor used by the Android runtime bridge when it wraps an existing Java-side
		/// instance.
		/// </summary>
		protected ListFrg(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public void InvokeSelectionChangedEvent(object sender, RecyclerViewHolderEventArgs e)
		{
			this.SelectionChanged?.Invoke(sender, e);
		}

		public void AddNewItem(int index)
		{
			RecyclerViewAdapter.NotifyDataSetChanged();
		}
		public void RemoveItem(int index)
		{
			this.RecyclerViewAdapter.NotifyItemRemoved(index);
		}
		public void ClearSelection()
		{
			this.RecyclerViewAdapter.ClearSelection();
		}
		public void NotifyDataSetChanged()
		{
			this.RecyclerViewAdapter?.NotifyDataSetChanged();
		}

		public void NotifyItemInserted(int position)
		{
			this.RecyclerViewAdapter?.NotifyItemInserted(position);
		}

		public void NotifyItemRemoved(int position)
		{
			this.RecyclerViewAdapter?.NotifyItemRemoved(position);
		}

		public void NotifyItemRangeChanged(int positionStart, int itemCount)
		{
			this.RecyclerViewAdapter?.NotifyItemRangeChanged(positionStart, itemCount);
		}
	}
}

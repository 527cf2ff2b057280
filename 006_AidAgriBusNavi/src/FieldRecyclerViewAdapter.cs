/*
 * Shows a filtered list of field items in a RecyclerView, each row giving area, length, name,
 * creation date and caption built from small HTML templates. Each holder keeps its item's key in
 * BoundString. Click and long-click handlers are attached once per holder and read that key when
 * they fire, so a click reports the stored field item and a long click toggles the key in the
 * shared selection list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using Microsoft.AppCenter.Crashes;

using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Aid.Navigation;

namespace Aid.AgriBusNavi
{
	public class FieldRecyclerViewAdapter : RecyclerViewAdapter
	{
		/// <summary>
		/// Shown in place of a field name that is null or empty.
		/// </summary>
		public const string CaptionTextOnNoModule = "-----";
		/// <summary>
		/// Markup templates passed to Html.FromHtml; in the area template {0} takes the value text
		/// and {1} the unit text, so the value is drawn larger than its unit.
		/// </summary>
		public const string FieldAreaFormatBase = "<b><big>{0}</big>{1}</b>";
		public const string FieldLengthFormatBase = "<small>{0}</small>";
		public const string FieldNameFormatBase = "<b><big>{0}</big></b>";
		public override int ItemCount
		{
			get
			{
				int itemCount = 0;
				// The count is zero when no filtered list was given; a NullReferenceException
				// while reading the count is reported to crash tracking and also yields zero.
				try
				{
					if (FilteredItemList != null)
					{
						itemCount = FilteredItemList.List.Count;
					}
					else
					{
						itemCount = 0;
					}
				}
				catch (NullReferenceException ex)
				{
					Crashes.TrackError(ex);
				}

				return itemCount;
			}
		}
		private GeoInfoItemList<FieldItem>.FilteredList FilteredItemList { get; set; }
		/// <summary>
		/// Resource format loaded in the constructor; {0} receives the item's creation date as a
		/// short date string.
		/// </summary>
		private string FieldRegisteredDateFormatBase { get; set; }
		public event EventHandler<FieldItemEventArgs> Click;
		public FieldRecyclerViewAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService, GeoInfoItemList<FieldItem>.FilteredList filtereditemList) : base(naviFormActivity, naviService)
		{
			this.FilteredItemList = filtereditemList;
			this.FieldRegisteredDateFormatBase = NaviFormActivity.GetString(Resource.String.FieldRegisteredDateFormat);
		}

		public override GeoInfoItem GetItemFrom(int position)
		{
			GeoInfoItem item = null;
			List<FieldItem> list = this.FilteredItemList?.List;
			if (list != null)
			{
				// Positions past the end of the list give null, which the binder renders as an
				// empty row.
				if (position < list.Count)
				{
					item = list[position];
				}
			}

			return item;
		}

		public override Color GetTextColor(GeoInfoItem item)
		{
			if (item == null)
			{
				return NotSelectedTextColor;
			}
			// The row of the field currently in use gets its own color; the item's ModuleKey is
			// compared with the current field's Key.
			if (NaviService.CurrentField != null && item.ModuleKey == NaviService.CurrentField.Key)
			{
				return CurrentSelectedTextColor;
			}
			else
			{
				return base.GetTextColor(item);
			}
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FieldLayout, parent, false);
			itemView.SetBackgroundResource(this.BackgroundResourceId);
			var vh = new FieldRecyclerViewHolder(itemView);

			return vh;
		}
		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			FieldRecyclerViewHolder fieldHolder = holder as FieldRecyclerViewHolder;
			// A holder that was never bound still has a null BoundString, and binding sets it to
			// the item key or an empty string, so the handlers below are attached once and not
			// again on each recycle.
			bool isFirstBinding = fieldHolder.BoundString == null ? true : false;

			fieldHolder.View.SetBackgroundColor(RecyclerViewAdapter.GetColumnColor(position, fieldHolder));
			FieldItem item = (FieldItem)GetItemFrom(position);
			fieldHolder.SetTextColor(GetTextColor(item));
			if (item == null)
			{
				fieldHolder.BoundString = string.Empty;
				fieldHolder.IsSelected = false;
				fieldHolder.TextView1.Text = string.Empty;
				fieldHolder.TextView2.Text = string.Empty;
				fieldHolder.TextView3.Text = string.Empty;
				fieldHolder.TextView4.Text = string.Empty;
				fieldHolder.TextView5.Text = string.Empty;
			}
			else
			{
				fieldHolder.BoundString = item.ModuleKey;
				fieldHolder.IsSelected = this.SelectedItemKeyList.Contains(item.ModuleKey);

				string name, areaFormat, distFormat, nameFormat, registeredDateFormat, captionFormat;
				name = item.Name;
				if (string.IsNullOrEmpty(name))
				{
					name = CaptionTextOnNoModule;
				}

				// Area and length are shown as absolute values, so -350 is formatted the same as
				// 350 before the settings convert it to text.
				areaFormat = String.Format(FieldAreaFormatBase,
					 NaviService.NaviSettings.GetAreaValueTextFrom(Math.Abs(item.Area)),
					 NaviService.NaviSettings.AreaUnitText);

				distFormat = String.Format(FieldLengthFormatBase,
						 NaviService.NaviSettings.GetDistanceTextFrom(Math.Abs(item.Length)));

				nameFormat = String.Format(FieldNameFormatBase, name);

				registeredDateFormat = String.Format(FieldRegisteredDateFormatBase, item.CreatedDateTime.ToShortDateString());

				captionFormat = (item.Caption != null) ? item.Caption : string.Empty;

				// API 24 and later use the FromHtml overload with legacy mode; older versions use
				// the deprecated one-argument overload, with its obsolete warning suppressed.
				if ((int)Build.VERSION.SdkInt >= 24)
				{
					fieldHolder.TextView1.SetText(Html.FromHtml(areaFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					fieldHolder.TextView2.SetText(Html.FromHtml(distFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					fieldHolder.TextView3.SetText(Html.FromHtml(nameFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					fieldHolder.TextView4.SetText(Html.FromHtml(registeredDateFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					fieldHolder.TextView5.SetText(Html.FromHtml(captionFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
				}
				else
				{
				#pragma warning disable 0618
					fieldHolder.TextView1.SetText(Html.FromHtml(areaFormat), TextView.BufferType.Spannable);
					fieldHolder.TextView2.SetText(Html.FromHtml(distFormat), TextView.BufferType.Spannable);
					fieldHolder.TextView3.SetText(Html.FromHtml(nameFormat), TextView.BufferType.Spannable);
					fieldHolder.TextView4.SetText(Html.FromHtml(registeredDateFormat), TextView.BufferType.Spannable);
					fieldHolder.TextView5.SetText(Html.FromHtml(captionFormat), TextView.BufferType.Spannable);
				#pragma warning restore 0618
				}
			}

			if (isFirstBinding)
			{
				fieldHolder.View.Click += (sender, e) =>
				{
					if (Click != null)
					{
						// The item is looked up by the key bound now, not at attach time, and in
						// the stored field list rather than the filtered list.
						FieldItem fieldItem = this.NaviService.StorageManager.FieldItemHandler.List.GetItem(fieldHolder.BoundString);
						Click(this, new FieldItemEventArgs(fieldItem));
					}

				};
				fieldHolder.View.LongClick += (sender, e) =>
				{
					// A long click toggles this row's selection and keeps SelectedItemKeyList free
					// of duplicate keys. It then repaints the row and raises the selection event.
					if (fieldHolder.IsSelected == true)
					{
						fieldHolder.IsSelected = false;
						if (this.SelectedItemKeyList.Contains(fieldHolder.BoundString))
						{
							this.SelectedItemKeyList.Remove(fieldHolder.BoundString);
						}
					}
					else
					{
						fieldHolder.IsSelected = true;
						if (this.SelectedItemKeyList.Contains(fieldHolder.BoundString) == false)
						{
							this.SelectedItemKeyList.Add(fieldHolder.BoundString);
						}
					}
					fieldHolder.View.SetBackgroundColor(RecyclerViewAdapter.GetColumnColor(fieldHolder.LayoutPosition, fieldHolder));
					this.InvokeSelectionChangedEvent(fieldHolder);

				};
			}

			// Repaints after IsSelected is updated, since GetColumnColor receives the holder as
			// well as the position.
			fieldHolder.View.SetBackgroundColor(RecyclerViewAdapter.GetColumnColor(fieldHolder.LayoutPosition, fieldHolder));
		}
	}
}

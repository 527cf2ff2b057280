/*
 * Lists reference lines in a RecyclerView, one row per entry of a filtered list, showing
 * last-modified date and time, the owning field's name, the line's name, guidance settings and
 * caption. Under the free plan the row count is zero, so no rows are bound. Each holder keeps its
 * line's key in BoundString, and handlers attached on first binding read it when they fire. A
 * click reports the stored line, or the current line instance when the keys match, and a long
 * click toggles the key in the shared selection list.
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

namespace Aid.AgriBusNavi
{
	public class RefLineRecyclerViewAdapter : RecyclerViewAdapter
	{
		/// <summary>
		/// A long click on a row whose bound key equals this value leaves the selection unchanged.
		/// </summary>
		public const string FreePlanRestrictionBoundString = "FreePlanRestricted";
		/// <summary>
		/// Shown when the line has no field key, the key is not in the stored field list, or the
		/// field has no name.
		/// </summary>
		public const string NoFieldName = "-----";
		public const string NoValue = "---";
		public const string FieldNameFormatBase = "<b><big>{0}</big></b>";
		/// <summary>
		/// {0} takes the short date and {1} the short time, so the time is drawn smaller after the
		/// date.
		/// </summary>
		public const string DateTimeFormatbase = "{0} <small>{1}</small>";
		public const string RefLineLengthFormatbase = "<small>{0}</small>";

		public static readonly Color NeedSubscriptionTextColor = Color.Rgb(0x00, 0x51, 0x35);

		private GeoInfoItemList<RefLineItem>.FilteredList FilteredItemList { get; set; }
		public override int ItemCount
		{
			get
			{
				int itemCount = 0;
				// The plan is checked before the list, so a free account sees an empty list
				// whatever the filter holds.
				if (NaviService.AccountManager.MyPlan == PlanEnum.Free)
				{
					return 0;
				}
				// A NullReferenceException while reading the count is sent to crash tracking, and
				// the count stays zero.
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
		public event EventHandler<GeoInfoItemEventArgs> Click;
		private string GuidanceSetingsFormatBase { get; set; } =
			"Interval <b>{0}<small> {1}</small></b>, Length <b>{2}<small> {3}</small></b> ({4} <small> {5}</small>)";

		public RefLineRecyclerViewAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService, GeoInfoItemList<RefLineItem>.FilteredList filteredItemList) : base(naviFormActivity, naviService)
		{
			this.FilteredItemList = filteredItemList;
			// The inline default is overwritten by the localized resource format, which must fit
			// the arguments passed in OnBindViewHolder.
			GuidanceSetingsFormatBase = NaviFormActivity.GetString(Resource.String.GuidanceSetingsFormat);
		}

		public override GeoInfoItem GetItemFrom(int position)
		{
			GeoInfoItem item = null;
			List<RefLineItem> list = this.FilteredItemList?.List;
			if (list != null)
			{
				// Positions past the end give null, which is rendered as an empty row.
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
			// The line in use is matched by ModuleKey and gets the highlight color.
			if (NaviService.CurrentRefLine != null && item.ModuleKey == NaviService.CurrentRefLine.ModuleKey)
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
			View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RefLineLayout, parent, false);
			itemView.SetBackgroundResource(this.BackgroundResourceId);
			return new RefLineRecyclerViewHolder(itemView);
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			RefLineRecyclerViewHolder refLineHolder = holder as RefLineRecyclerViewHolder;
			// A holder that was never bound has a null BoundString, and binding sets it to the key
			// or an empty string, so the handlers are attached only once per holder.
			bool isFirstBinding = refLineHolder.BoundString == null ? true : false;

			refLineHolder.View.SetBackgroundColor(RecyclerViewAdapter.GetColumnColor(position, refLineHolder));
			RefLineItem item = (RefLineItem)GetItemFrom(position);
			// An empty row clears the image and all six texts but keeps its previous text color.
			if (item == null)
			{
				refLineHolder.ImageView.SetImageBitmap(null);
				refLineHolder.BoundString = string.Empty;
				refLineHolder.IsSelected = false;
				refLineHolder.TextView1.Text = string.Empty;
				refLineHolder.TextView2.Text = string.Empty;
				refLineHolder.TextView3.Text = string.Empty;
				refLineHolder.TextView4.Text = string.Empty;
				refLineHolder.TextView5.Text = string.Empty;
				refLineHolder.TextView6.Text = string.Empty;
			}
			else
			{
				refLineHolder.SetTextColor(GetTextColor(item));
				// The image is cleared for bound rows too, so a recycled holder shows no leftover
				// bitmap.
				refLineHolder.ImageView.SetImageBitmap(null);
				refLineHolder.BoundString = item.ModuleKey;
				refLineHolder.IsSelected = this.SelectedItemKeyList.Contains(item.ModuleKey);

				string nameFormat, registrationDateFormat, blankFormat, fieldNameFormat, refLineNameFormat, guidanceSetingsFormat, captionFormat;
				string guidanceIntervalFormat, guidanceIntervalUnit;
				string refLineLengthFormat, refLineLengthUnit;
				string refLineDirectionFormat;

				if (item != null && item.FieldItemKey != null)
				{
					// The field name comes from the stored field list, looked up by the line's
					// FieldItemKey.
					FieldItem fieldItem = this.NaviService.StorageManager.FieldItemHandler.List.GetItem(item.FieldItemKey);
					if (fieldItem == null || string.IsNullOrEmpty(fieldItem.Name))
					{
						nameFormat = NoFieldName;
					}
					else
					{
						nameFormat = fieldItem.Name;
					}
				}
				else
				{
					nameFormat = NoFieldName;
				}

				registrationDateFormat = String.Format(DateTimeFormatbase,
					item.LastModifiedDateTime.ToShortDateString(),
					item.LastModifiedDateTime.ToShortTimeString());

				// The second text view is always given an empty string.
				blankFormat = string.Empty;

				fieldNameFormat = String.Format(FieldNameFormatBase, nameFormat);

				refLineNameFormat = (item.Name != null ? item.Name : string.Empty);

				AgriBusNaviFirestoreSettings naviSettings = this.NaviService.NaviSettings;
				guidanceIntervalFormat = naviSettings.GetWidthAndIntervalTextFrom(item.GuidanceInterval, false);
				guidanceIntervalUnit = naviSettings.WidthAndIntervalUnitText;
				// Both the value text and the unit text are obtained from item.Length through the
				// settings, so they are derived together.
				refLineLengthFormat = naviSettings.GetDistanceValueTextFrom(item.Length);
				refLineLengthUnit = naviSettings.GetDistanceUnitText(item.Length);
				// The heading is shown with three decimals in the current culture, so 12.3456
				// becomes 12.346.
				refLineDirectionFormat = $"{item.TrimmedRefDirection:0.000}";

				// The format string from resources must take six placeholders in this order:
				// interval value and unit, length value and unit, heading, and a sixth argument.
				// The sixth argument is passed empty so a resource that uses {5} still formats.
				guidanceSetingsFormat = String.Format(GuidanceSetingsFormatBase,
					guidanceIntervalFormat,
					guidanceIntervalUnit,
					refLineLengthFormat,
					refLineLengthUnit,
					refLineDirectionFormat,
					string.Empty);


				captionFormat = (item.Caption != null) ? item.Caption : string.Empty;

				// API 24 and later use FromHtml with legacy mode; older versions use the
				// deprecated overload with its warning suppressed.
				if ((int)Build.VERSION.SdkInt >= 24)
				{
					refLineHolder.TextView1.SetText(Html.FromHtml(registrationDateFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					refLineHolder.TextView2.SetText(Html.FromHtml(blankFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					refLineHolder.TextView3.SetText(Html.FromHtml(fieldNameFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					refLineHolder.TextView4.SetText(Html.FromHtml(refLineNameFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					refLineHolder.TextView5.SetText(Html.FromHtml(guidanceSetingsFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
					refLineHolder.TextView6.SetText(Html.FromHtml(captionFormat, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
				}
				else
				{
#pragma warning disable 0618
					refLineHolder.TextView1.SetText(Html.FromHtml(registrationDateFormat), TextView.BufferType.Spannable);
					refLineHolder.TextView2.SetText(Html.FromHtml(blankFormat), TextView.BufferType.Spannable);
					refLineHolder.TextView3.SetText(Html.FromHtml(fieldNameFormat), TextView.BufferType.Spannable);
					refLineHolder.TextView4.SetText(Html.FromHtml(refLineNameFormat), TextView.BufferType.Spannable);
					refLineHolder.TextView5.SetText(Html.FromHtml(guidanceSetingsFormat), TextView.BufferType.Spannable);
					refLineHolder.TextView6.SetText(Html.FromHtml(captionFormat), TextView.BufferType.Spannable);
#pragma warning restore 0618
				}
			}

			if (isFirstBinding)
			{
				refLineHolder.View.Click += (sender, e) =>
				{
					if (Click != null)
					{
						// The stored item is swapped for CurrentRefLine when the keys match, so
						// the handler gets the live instance in use. If the key is not found,
						// refLine stays null.
						RefLineItem refLine = this.NaviService.StorageManager.RefLineItemHandler.List.GetItem(refLineHolder.BoundString);

						if (NaviService.CurrentRefLine != null)
						{
							if (refLine != null && refLine.ModuleKey == NaviService.CurrentRefLine.ModuleKey)
							{
								refLine = NaviService.CurrentRefLine;
							}
						}
						Click(this, new GeoInfoItemEventArgs(refLine, -1));
					}
				};
				refLineHolder.View.LongClick += (sender, e) =>
				{
					if (refLineHolder.BoundString == FreePlanRestrictionBoundString)
					{
						return;
					}
					// Toggles the selection and keeps SelectedItemKeyList free of duplicates, then
					// repaints the row and raises the selection event.
					if (refLineHolder.IsSelected == true)
					{
						refLineHolder.IsSelected = false;
						if (this.SelectedItemKeyList.Contains(refLineHolder.BoundString))
						{
							this.SelectedItemKeyList.Remove(refLineHolder.BoundString);
						}
					}
					else
					{
						refLineHolder.IsSelected = true;
						if (this.SelectedItemKeyList.Contains(refLineHolder.BoundString) == false)
						{
							this.SelectedItemKeyList.Add(refLineHolder.BoundString);
						}
					}
					refLineHolder.View.SetBackgroundColor(RecyclerViewAdapter.GetColumnColor(refLineHolder.LayoutPosition, refLineHolder));
					this.InvokeSelectionChangedEvent(refLineHolder);
				};
			}

			// Repaints with the holder's updated IsSelected, which GetColumnColor receives along
			// with the position.
			refLineHolder.View.SetBackgroundColor(RecyclerViewAdapter.GetColumnColor(refLineHolder.LayoutPosition, refLineHolder));
		}
	}
}

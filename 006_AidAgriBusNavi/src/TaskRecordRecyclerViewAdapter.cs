/*
 * Supplies task-record rows to a RecyclerView from a filtered list of task records. The
 * constructor stores that list and replaces three default format strings with localized resource
 * strings. ItemCount and GetItemFrom read the filtered list. OnCreateViewHolder inflates a
 * task_record_item row, and OnBindViewHolder builds six HTML lines per record: start time, worked
 * area, field name, record name, worked-area share with hourly rate, and distance with average
 * speed. Tap and long-press handlers are attached once per holder: a tap raises Click, and a long
 * press toggles the row's key in SelectedItemKeyList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Icu.Text;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using AndroidX.ViewPager.Widget;
using Aid.AgriBusNavi;
using Android.OS;

namespace Aid.AgriBusNavi
{
    public partial class TaskRecordRecyclerViewAdapter : RecyclerViewAdapter
    {
        #region 定数

        /// <summary>
        /// Shown as the third line when the record has no field key, the field is not found, or the
        /// field's name is empty.
        /// </summary>
        public const string NoFieldName = "-----";
        /// <summary>
        /// Stands in for the percentage, the field area or an average when the field area or the
        /// elapsed time is zero or less.
        /// </summary>
        public const string NoValue = "---";
        public const string FieldAreaAndLengthFormatBase = "<b><big>{0}</big> {1} ( {2} )</b>";
        /// <summary>
        /// The value is placed in {0} and shown enlarged and bold; the unit is placed in {1}.
        /// </summary>
        public const string AreaFormatBase = "<b><big>{0}</big> {1}";
        public const string FieldNameFormatBase = "<b><big>{0}</big></b>";
        /// <summary>
        /// Rounds to a whole number, so 37.6 is shown as "38".
        /// </summary>
        public const string PercentageFormatBase = "{0:0}";

        #endregion

        #region プロパティ

        /// <summary>
        /// The constructor does not replace this format, so the date, then the smaller time, is
        /// always shown this way.
        /// </summary>
        public string DateTimeFormatbase { get; set; } = @"{0} <small>{1}</small>";
        /// <summary>
        /// Placeholders are, in order, the percentage, the field area and the area unit.
        /// </summary>
        public string WorkedAreaPercentageFormatBase { get; set; } = @"{0}% of {1} {2}";
        /// <summary>
        /// Placeholders are, in order, the percentage text, the hourly area value and the area
        /// unit, followed by "/h".
        /// </summary>
        public string WorkedAreaInfoFormatBase { get; set; } = @"{0},  {1} {2}/h";
        /// <summary>
        /// Placeholders are, in order, the distance value, the distance unit, the average speed
        /// value and the speed unit.
        /// </summary>
        public string DistancenfoFormatBase { get; set; } = @"<big>{0}</big>{1}  (Av.{2} {3}/h)";

        #endregion

        #region コンストラクタ

        public TaskRecordRecyclerViewAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService, GeoInfoItemList<TaskRecordItem>.FilteredList filteredItemList) : base(naviFormActivity, naviService)
        {
            FilteredItemList = filteredItemList;

            // The resource strings must use no placeholder index above those in the defaults.
            // Otherwise string.Format throws a FormatException when a row is bound.
            WorkedAreaPercentageFormatBase = NaviFormActivity.GetString(Resource.String.WorkedAreaPercentage);
            WorkedAreaInfoFormatBase = NaviFormActivity.GetString(Resource.String.WorkedAreaInfo);
            DistancenfoFormatBase = NaviFormActivity.GetString(Resource.String.Distance);
        }

        #endregion
    }

    #region RecyclerViewAdapter

    public partial class TaskRecordRecyclerViewAdapter: RecyclerViewAdapter
    {
        #region プロパティ

        /// <summary>
        /// Holds the source of the rows. Its List is indexed directly by adapter position.
        /// </summary>
        private GeoInfoItemList<TaskRecordItem>.FilteredList FilteredItemList { get; set; } = null;

        #endregion

        #region オーバーライド

        /// <summary>
        /// Raised on a tap. The arguments carry the tapped record and -1.
        /// </summary>
        public event EventHandler<GeoInfoItemEventArgs> Click;

        /// <summary>
        /// 要素数を返す
        /// </summary>
        public override int ItemCount
        {
            get 
            {
                // Returns the list count, or 0 when no filtered list was given. A
                // NullReferenceException, for example from a null List, is reported to App Center,
                // and 0 is returned.
                var c = 0;

                try
                {
                    if (FilteredItemList != null)
                    {
                        c = FilteredItemList.List.Count;
                    }
                    else
                    {
                        c = 0;
                    }
                }
                catch (System.NullReferenceException nre)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(nre);
                }

                return c;
            }
        }

        public override GeoInfoItem GetItemFrom(int position)
        {
            // Returns null when the list is missing or the position is at or past its end.
            // OnBindViewHolder then binds an empty row.
            GeoInfoItem item = null;

            var l = FilteredItemList?.List;
            if (l != null && position < l.Count)
            {
                item = l[position];
            }

            return item;
        }

        /// <summary>
        /// 列の文字色を返す
        /// </summary>
        /// <param name="item">列の項目</param>
        /// <returns></returns>
        public override Color GetTextColor(GeoInfoItem item)
        {
            // A null item gets the not-selected colour. An item whose ModuleKey matches the
            // current task record gets the current-selection colour. Every other item falls back
            // to the base rule.
            if (item == null)
            {
                return NotSelectedTextColor;
            }
            else
            {
                if (NaviService.CurrentTaskRecord != null && item.ModuleKey == NaviService.CurrentTaskRecord.ModuleKey)
                {
                    return CurrentSelectedTextColor;
                }
                else
                {
                    return base.GetTextColor(item);
                }
            }
        }

        /// <summary>新しいビューホルダーを生成して返す</summary>
        /// <param name="parent">この ViewHolder が割り当てられる ViewGroup。</param>
        /// <param name="viewType">新しいビューのビュータイプ。</param>
        /// <returns>指定した viewType を持つ新しい ViewHolder のインスタンス</returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView adds the row to its parent itself.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.task_record_item, parent, false);
            
            view.SetBackgroundResource(BackgroundResourceId);

            return new TaskRecordRecyclerViewHolder(view);
        }

        /// <summary>リストに表示する項目にデータを設定する</summary>
        /// <param name="holder">
        /// データを表示する ViewHolder</param>
        /// <param name="position">現在のデータセット内での項目の位置。</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var h = holder as TaskRecordRecyclerViewHolder;
            // BoundString is null only before the first bind, because every bind sets it to a key
            // or an empty string. This flag therefore lets the click handlers below be attached
            // only once per holder.
            var isNewHolder = (h.BoundString == null);

            h.View.SetBackgroundColor(GetColumnColor(position, h));
            
            // The result is null both for a missing position and for an item that is not a
            // TaskRecordItem. Either case gives a blank row.
            var item = GetItemFrom(position) as TaskRecordItem;
            h.SetTextColor(GetTextColor(item));

            if (item == null)
            {
                // An empty string rather than null keeps later binds from treating this holder as
                // new.
                h.BoundString = string.Empty;
                h.IsSelected = false;
                h.TextView1.Text = string.Empty;
                h.TextView2.Text = string.Empty;
                h.TextView3.Text = string.Empty;
                h.TextView4.Text = string.Empty;
                h.TextView5.Text = string.Empty;
                h.TextView6.Text = string.Empty;
            }
            else
            {
                h.BoundString = item.ModuleKey;
                // Holders are recycled across positions, so the selection state is restored from
                // the shared key list on every bind.
                h.IsSelected = SelectedItemKeyList.Contains(item.ModuleKey);

                // These are differences between counters read at the end and at the start of the
                // record. For example, an area counter that goes from 1.2 to 3.7 gives a worked
                // area of 2.5.
                var workedArea = item.WorkedAreaOnEnded - item.WorkedAreaOnStarted;
                var distance = item.DistanceOnEnded - item.DistanceOnStarted;

                #region 1行目

                var fieldName = NoFieldName;

                if (item != null && item.FieldItemKey != null)
                {
                    // Looks up the field name by key in the stored field list, and falls back to
                    // NoFieldName when nothing usable is found.
                    var fieldItem = NaviService.StorageManager.FieldItemHandler.List.GetItem(item.FieldItemKey);

                    if (fieldItem == null || string.IsNullOrEmpty(fieldItem.Name))
                    {
                        fieldName = NoFieldName;
                    }
                    else
                    {
                        fieldName = fieldItem.Name;
                    }
                }
                else
                {
                    fieldName = NoFieldName;
                }

                // Uses the short date and time patterns of the current culture.
                var str1 = string.Format(DateTimeFormatbase, item.StartTime.ToShortDateString(), item.StartTime.ToShortTimeString());

                #endregion

                #region 2行目

                var str2 =string.Format(AreaFormatBase, NaviService.NaviSettings.GetAreaValueTextFrom(workedArea), NaviService.NaviSettings.AreaUnitText);

                #endregion

                #region 3行目

                var str3 = string.Format(FieldNameFormatBase, fieldName);

                #endregion

                #region 4行目

                // The name is passed through Html.FromHtml later, so any markup it contains is
                // interpreted rather than shown literally.
                var str4 = item.Name == null ? string.Empty : item.Name;

                #endregion

                #region 5行目

                string workedAreaPercentageText;
                string averageSpeedText;
                var unitText = NaviService.NaviSettings.AreaUnitText;

                // The percentage is computed only for a positive field area. For example, a worked
                // area of 2.5 on a field of 10 gives 25, shown as "25".
                var fieldWorkedArea = Math.Abs(item.FieldArea);

                if (0 < fieldWorkedArea)
                {
                    workedAreaPercentageText = string.Format(WorkedAreaPercentageFormatBase,
                        string.Format(PercentageFormatBase, (workedArea / fieldWorkedArea) * 100),
                        NaviService.NaviSettings.GetAreaValueTextFrom(fieldWorkedArea),
                        NaviService.NaviSettings.AreaUnitText);

                }
                else
                {
                    // Without a field area, both numbers become NoValue, but the area unit is
                    // still shown.
                    workedAreaPercentageText = string.Format(WorkedAreaPercentageFormatBase, NoValue, NoValue, NaviService.NaviSettings.AreaUnitText);
                }

                // Elapsed hours, so 90 minutes gives 1.5. A worked area of 3.0 over that time
                // gives an average of 2.0 per hour. An end time earlier than the start time gives
                // a negative value, and NoValue is shown.
                var totalHour = (item.EndTime - item.StartTime).TotalHours;

                if (0 < totalHour)
                {
                    averageSpeedText = NaviService.NaviSettings.GetAreaValueTextFrom(workedArea / totalHour);
                }
                else
                {
                    averageSpeedText = NoValue;
                }

                var str5 = string.Format(WorkedAreaInfoFormatBase, workedAreaPercentageText, averageSpeedText, unitText);

                #endregion

                #region 6行目

                // The value text and the unit text are both derived from the same distance, so the
                // two stay consistent.
                var distanceValueText = NaviService.NaviSettings.GetDistanceValueTextFrom(distance);
                var distanceUnitText = NaviService.NaviSettings.GetDistanceUnitText(distance);

                string distanceAverageSpeedValueText;
                string distanceAverageSpeedUnitText;

                if (0 < totalHour)
                {
                    distanceAverageSpeedValueText = NaviService.NaviSettings.GetDistanceValueTextFrom(distance / totalHour);
                    distanceAverageSpeedUnitText = NaviService.NaviSettings.GetDistanceUnitText(distance / totalHour);
                }
                else
                {
                    distanceAverageSpeedValueText = NoValue;
                    // Even without a speed, a unit text is still needed, so it is requested for a
                    // value of 0.
                    distanceAverageSpeedUnitText = NaviService.NaviSettings.GetDistanceUnitText(0);
                }

                var str6 = string.Format(DistancenfoFormatBase, distanceValueText, distanceUnitText, distanceAverageSpeedValueText, distanceAverageSpeedUnitText);

                #endregion
                
                // API 24 and later use the FromHtml overload with a flags argument. Older versions
                // use the deprecated overload, with its CS0618 warning suppressed.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    h.TextView1.SetText(Html.FromHtml(str1, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                    h.TextView2.SetText(Html.FromHtml(str2, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                    h.TextView3.SetText(Html.FromHtml(str3, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                    h.TextView4.SetText(Html.FromHtml(str4, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                    h.TextView5.SetText(Html.FromHtml(str5, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                    h.TextView6.SetText(Html.FromHtml(str6, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                }
                else
                {
#pragma warning disable CS0618
                    h.TextView1.SetText(Html.FromHtml(str1), TextView.BufferType.Spannable);
                    h.TextView2.SetText(Html.FromHtml(str2), TextView.BufferType.Spannable);
                    h.TextView3.SetText(Html.FromHtml(str3), TextView.BufferType.Spannable);
                    h.TextView4.SetText(Html.FromHtml(str4), TextView.BufferType.Spannable);
                    h.TextView5.SetText(Html.FromHtml(str5), TextView.BufferType.Spannable);
                    h.TextView6.SetText(Html.FromHtml(str6), TextView.BufferType.Spannable);
#pragma warning restore CS0618
                }

            }

            if (isNewHolder)
            {
                // The handler reads h.BoundString when the row is tapped, not when the handler is
                // attached, so it follows whatever record the holder is bound to at that moment.
                h.View.Click += (sender, e) =>
                {
                    if (Click != null)
                    {
                        var c = NaviService.IsInDemoMode;
                        // The record is looked up again in the full task-record list by key. If it
                        // is the current record, the live CurrentTaskRecord instance is sent
                        // instead. The value can be null when the key is empty or is not found.
                        var i = NaviService.StorageManager.TaskRecordItemHandler.List.GetItem(h.BoundString);

                        if (NaviService.CurrentTaskRecord != null && i != null && i.ModuleKey == NaviService.CurrentTaskRecord.ModuleKey)
                        {
                            i = NaviService.CurrentTaskRecord;
                        }

                        Click(this, new GeoInfoItemEventArgs(i, -1));
                    }
                };

                // A long press toggles the selection. The Contains checks keep the key list free
                // of duplicates and avoid removing a key that is absent.
                h.View.LongClick += (sender, e) =>
                {
                    if (h.IsSelected)
                    {
                        h.IsSelected = false;

                        if (SelectedItemKeyList.Contains(h.BoundString))
                        {
                            SelectedItemKeyList.Remove(h.BoundString);
                        }
                    }
                    else
                    {
                        h.IsSelected = true;

                        if (SelectedItemKeyList.Contains(h.BoundString) == false)
                        {
                            SelectedItemKeyList.Add(h.BoundString);
                        }
                    }

                    // The row is repainted at its current layout position before listeners are
                    // told that the selection changed.
                    h.View.SetBackgroundColor(GetColumnColor(h.LayoutPosition, h));
                    InvokeSelectionChangedEvent(h);
                };
            }

            // The row is repainted again after BoundString and IsSelected have been set for this
            // bind.
            h.View.SetBackgroundColor(GetColumnColor(h.LayoutPosition, h));
        }
            #endregion
        
    }

    #endregion
}

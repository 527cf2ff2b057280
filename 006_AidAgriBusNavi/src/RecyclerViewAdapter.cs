using System;
using System.Collections.Generic;

using Android.Graphics;

using AndroidX.RecyclerView.Widget;

using Aid.GeoInfo;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Base of the app's list adapters: the screen and the service they show, the keys of the
    /// selected rows, and the row and text colours.
    /// </summary>
    public abstract class RecyclerViewAdapter : RecyclerView.Adapter
    {
        public static readonly Color DefaultTextColor = Color.Black;
        public static readonly Color NotSelectedTextColor = Color.Gray;
        public static readonly Color CurrentSelectedTextColor = Color.Rgb(0x00, 0x51, 0x35);
        public static readonly Color ColumnColor1 = Color.Rgb(0xFA, 0xFA, 0xFA);
        public static readonly Color ColumnColor2 = Color.Rgb(0xEE, 0xEE, 0xEE);
        public static readonly Color SelectedColumnColor = Color.Rgb(0xB3, 0xE5, 0xFC);

        protected NaviFormActivity NaviFormActivity { get; set; }
        protected AgriBusNaviService NaviService { get; set; }

        public int BackgroundResourceId { get; set; }
        public List<string> SelectedItemKeyList { get; } = new List<string>();
        public int NumOfSelectedItems => SelectedItemKeyList.Count;

        public event EventHandler<RecyclerViewHolderEventArgs> SelectionChanged;

        /// <summary>
        /// A list outside the guidance screen shows the running service.
        /// </summary>
        protected RecyclerViewAdapter()
        {
            NaviService = AgriBusNaviService.Instance;
        }

        protected RecyclerViewAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService)
        {
            NaviFormActivity = naviFormActivity;
            NaviService = naviService;
        }

        /// <summary>
        /// The item shown at the position, or null where the list has none.
        /// </summary>
        public virtual GeoInfoItem GetItemFrom(int position)
        {
            return null;
        }

        public virtual Color GetTextColor(GeoInfoItem item)
        {
            return item == null ? NotSelectedTextColor : DefaultTextColor;
        }

        /// <summary>
        /// Selected rows are highlighted; the others alternate two colours.
        /// </summary>
        public static Color GetColumnColor(int position, RecyclerViewHolder holder)
        {
            if (holder.IsSelected)
            {
                return SelectedColumnColor;
            }
            return position % 2 == 0 ? ColumnColor1 : ColumnColor2;
        }

        public void ClearSelection()
        {
            SelectedItemKeyList.Clear();
            NotifyDataSetChanged();
        }

        public void InvokeSelectionChangedEvent(RecyclerViewHolder holder)
        {
            SelectionChanged?.Invoke(this, new RecyclerViewHolderEventArgs(holder));
        }
    }
}

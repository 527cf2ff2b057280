using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Aid.AgriBusNavi
{
    // 作業記録ビューの基底（日・週・月）
    public abstract class WorkReportBaseView : View
    {
        /// <summary>
        /// One block of the report: a record (daily, weekly) or the records of one day (monthly),
        /// with the rectangle it was drawn in, which taps are matched against.
        /// </summary>
        public class WorkReportDrawItem
        {
            public FirestoreService.TaskRecordItemDocuments taskRecordItem;
            public List<FirestoreService.TaskRecordItemDocuments> taskRecordItems;
            public RectF itemRect;
            // Offsets from midnight in pixels.
            public float top;
            public float bottom;
            // Records overlapping in time share the width in numOfColumns columns.
            public int columnIndex;
            public int numOfColumns = 1;
        }

        public IWorkReportDataSource DataSource { get; set; }
        public IWorkReportActionListener ActionListsner { get; set; }

        protected Color FillColor { get; set; } = Color.Argb(255, 255, 224, 160);

        // 表示する時間帯（時）
        protected int BeginHour { get; set; }
        protected int EndHour { get; set; }

        protected List<WorkReportDrawItem> DrawItems = new List<WorkReportDrawItem>();
        protected WorkReportDrawItem selectedItem;
        // The date the draw items were made for.
        protected DateTime currentDateTime;

        public WorkReportBaseView(Context context)
            : base(context)
        {
        }
        public WorkReportBaseView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
        public WorkReportBaseView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
        public WorkReportBaseView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected virtual void Initialize()
        {
            BeginHour = 8;
            EndHour = 17;
        }

        protected float Dp2Px(float dp)
        {
            return dp * Resources.DisplayMetrics.Density;
        }

        /// <summary>
        /// The paints of the daily and weekly views: labels at 12dp, grey row and column lines,
        /// blocks in the fill colour, the selected block in pink.
        /// </summary>
        protected (TextPaint Text, Paint BorderLine, Paint Item, Paint SelectedItem) CreatePaints()
        {
            var textPaint = new TextPaint();
            textPaint.TextSize = Dp2Px(12);
            var borderLinePaint = new Paint();
            borderLinePaint.SetStyle(Paint.Style.Stroke);
            borderLinePaint.StrokeWidth = 1;
            borderLinePaint.Color = Color.LightGray;
            var itemPaint = new Paint();
            itemPaint.Color = FillColor;
            var selectedItemPaint = new Paint();
            selectedItemPaint.Color = Color.Argb(255, 255, 192, 255);
            return (textPaint, borderLinePaint, itemPaint, selectedItemPaint);
        }

        /// <summary>
        /// The hour rows from BeginHour to EndHour: a line from <paramref name="left"/> across
        /// <paramref name="width"/>, and the hour's label at <paramref name="leftMargin"/>, centred on it.
        /// </summary>
        protected void DrawHourRows(Canvas canvas, TextPaint textPaint, Paint linePaint, float leftMargin, int leftLabelWidth, float left, float width, float headerHeight, int hourHeight)
        {
            for (int i = 0; i < EndHour - BeginHour + 1; i++)
            {
                string hourText = $"{BeginHour + i:00}:00";
                canvas.DrawLine(left, hourHeight * i + headerHeight, left + width, hourHeight * i + headerHeight, linePaint);

                StaticLayout layout = StaticLayout.Builder.Obtain(hourText, 0, hourText.Length, textPaint, leftLabelWidth).SetAlignment(Android.Text.Layout.Alignment.AlignNormal).Build();
                canvas.Save();
                canvas.Translate(leftMargin, hourHeight * i + headerHeight - layout.Height / 2);
                layout.Draw(canvas);
                canvas.Restore();
            }
        }

        /// <summary>
        /// Widens the shown hours from 8:00-17:00 to the first start and the last end of the
        /// records; a record ending past the hour shows that whole hour.
        /// </summary>
        protected void GenerateWorkStartEndTime()
        {
            BeginHour = 8;
            EndHour = 17;

            var items = DataSource?.TaskRecordItemDocuments;
            if (items == null || items.Count == 0)
            {
                return;
            }
            BeginHour = Math.Min(BeginHour, items.Min(item => item.StartDatetime.Hour));
            foreach (var item in items)
            {
                // A record running into the next day fills the day to 24:00.
                var endHour = item.EndDatetime.Date > item.StartDatetime.Date ? 24 : item.EndDatetime.Hour + (item.EndDatetime.Minute > 0 ? 1 : 0);
                EndHour = Math.Max(EndHour, endHour);
            }
        }

        /// <summary>
        /// Places the records of one day by time: top and bottom from midnight at hourHeight per
        /// hour, at least blockXMargin high, and records overlapping in time side by side.
        /// </summary>
        protected List<WorkReportDrawItem> MakeWorkReportDrawItems(List<FirestoreService.TaskRecordItemDocuments> taskRecordItems, int hourHeight, int blockXMargin)
        {
            var drawItems = new List<WorkReportDrawItem>();
            var group = new List<WorkReportDrawItem>();
            float groupBottom = float.MinValue;

            foreach (var taskRecordItem in taskRecordItems.OrderBy(item => item.StartDatetime))
            {
                var drawItem = new WorkReportDrawItem();
                drawItem.taskRecordItem = taskRecordItem;
                drawItem.taskRecordItems = new List<FirestoreService.TaskRecordItemDocuments>() { taskRecordItem };
                drawItem.top = (float)(taskRecordItem.StartDatetime.TimeOfDay.TotalHours * hourHeight);
                var endHours = Math.Min((taskRecordItem.EndDatetime - taskRecordItem.StartDatetime.Date).TotalHours, 24);
                drawItem.bottom = Math.Max((float)(endHours * hourHeight), drawItem.top + blockXMargin);

                // A record starting after every block of the group has ended begins a new group.
                if (drawItem.top >= groupBottom)
                {
                    group = new List<WorkReportDrawItem>();
                }
                drawItem.columnIndex = group.Count;
                group.Add(drawItem);
                group.ForEach(item => item.numOfColumns = group.Count);
                groupBottom = group.Max(item => item.bottom);

                drawItems.Add(drawItem);
            }
            return drawItems;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                OnTapReport(e.GetX(), e.GetY());
            }
            return true;
        }

        /// <summary>
        /// Selects the block under the tap and hands its record to the listener.
        /// </summary>
        protected virtual void OnTapReport(float x, float y)
        {
            var drawItem = DrawItems.FirstOrDefault(item => item.itemRect != null && item.itemRect.Contains(x, y));
            if (drawItem != null)
            {
                selectedItem = drawItem;
                ActionListsner?.OnTapTaskRecordItem(drawItem.taskRecordItem);
                Invalidate();
            }
        }
    }
}

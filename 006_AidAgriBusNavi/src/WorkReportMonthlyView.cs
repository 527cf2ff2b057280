/*
 * Draws one month as a calendar grid with columns starting on Sunday and a weekday header. Each
 * day with task records gets a rounded block showing its total distance and area. Hit rectangles
 * in DrawItems are rebuilt only when DataSource.CurrentDate differs from the date stored in
 * currentDateTime, which Draw updates at the end. Later redraws of the same month therefore keep
 * the existing items and can highlight selectedItem. OnTapReport hit-tests those rectangles,
 * stores the selection, passes the day's records to the listener and triggers a redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Icu.Text;
using Android.Icu.Util;
using Android.Locations;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using static Aid.AgriBusNavi.WorkReportBaseView;
using static Android.Graphics.Paint;

namespace Aid.AgriBusNavi
{
    // 月間作業記録ビュー
    public class WorkReportMonthlyView : WorkReportBaseView
    {
        private static string TAG = "WorkReportMonthlyView";

        public WorkReportMonthlyView(Context context)
            : base(context)
        {
            Initialize();
        }
        public WorkReportMonthlyView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }
        public WorkReportMonthlyView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }
        public WorkReportMonthlyView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // Paints and layouts are created anew on every draw.
            var borderLinePaint = new Paint();
            borderLinePaint.Color = Color.LightGray;
            borderLinePaint.SetStyle(Paint.Style.Stroke);
            borderLinePaint.StrokeWidth = 1;

            float leftMargin = Dp2Px(8);
            float headerHeight = Dp2Px(28);
            float bottomMargin = Dp2Px(8);

            if (DataSource != null)
            {
                Calendar calendarDisp = Calendar.Instance;
                // Calendar months are zero-based, hence Month - 1. The calendar is set to day 1 of
                // the displayed month.
                calendarDisp.Set(DataSource.CurrentDate.Year, DataSource.CurrentDate.Month - 1, 1);
                // DayOfWeek is 1 for Sunday, so this gives the Sunday-first column of day 1. For
                // example, a month starting on Wednesday has DayOfWeek 4 and firstDayPos 3.
                int firstDayPos = calendarDisp.Get(CalendarField.DayOfWeek) - 1;
                // Adding one month and then subtracting one day lands on the last day of the
                // month. Date then gives the number of days, and WeekOfMonth gives the number of
                // rows. WeekOfMonth matches this Sunday-first grid when the calendar's week also
                // starts on Sunday. For example, a 31-day month starting on Saturday ends in week
                // 6, so the grid has six rows.
                calendarDisp.Add(CalendarField.Month, 1);
                calendarDisp.Add(CalendarField.DayOfYear, -1);
                int numOfDays = calendarDisp.Get(CalendarField.Date);
                int numOfWeeks = calendarDisp.Get(CalendarField.WeekOfMonth);
                var chartSize = new Android.Util.Size((int)(canvas.Width - leftMargin * 2), (int)(canvas.Height - (headerHeight + bottomMargin)));
                // Integer division leaves any leftover pixels beyond the last column and the last
                // row.
                var cellSize = new Android.Util.Size(chartSize.Width / 7, chartSize.Height / numOfWeeks);

                TextPaint textPaint = new TextPaint();
                var fm = textPaint.GetFontMetrics();
                var fontHeight = fm.Descent - fm.Ascent;

                textPaint.TextSize = Dp2Px(16);
                textPaint.TextSize = Dp2Px(12);

                textPaint.Color = Color.Gray;
                var simpleDateFormat = new SimpleDateFormat("E");
                for (int i = 0; i < 8; i++) // 日曜始まり
                {
                    var rect = new Rect((int)(leftMargin + cellSize.Width * i), (int)Dp2Px(12), (int)(leftMargin + cellSize.Width * (i + 1)), (int)Dp2Px(24));
                    // calendarDisp still sits on the month's last day, so setting DayOfWeek moves
                    // it within that week. Format "E" then yields the short weekday name for the
                    // header cell.
                    calendarDisp.Set(CalendarField.DayOfWeek, i + 1);
                    var text = simpleDateFormat.Format(calendarDisp.Time);
                    var textLayout = StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, rect.Width()).SetAlignment(Android.Text.Layout.Alignment.AlignCenter).Build();
                    canvas.Save();
                    canvas.Translate(rect.Left, rect.Top);
                    textLayout.Draw(canvas);
                    canvas.Restore();
                }

                // A new month or date means the old hit rectangles no longer match, so the list is
                // replaced and refilled in the day loop below.
                if (currentDateTime != DataSource.CurrentDate)
                {
                    DrawItems = new List<WorkReportDrawItem>();
                }

                // draw grid
                for (int i = 0; i < 8; i++) // 日曜始まり
                {
                    // Eight vertical lines bound the seven day columns.
                    canvas.DrawLine(leftMargin + cellSize.Width * i, headerHeight, leftMargin + cellSize.Width * i, canvas.Height - bottomMargin, borderLinePaint);
                }

                // numOfWeeks + 1 horizontal lines bound the numOfWeeks rows.
                for (int i = 0; i < numOfWeeks + 1; i++) // 日曜始まり
                {
                    canvas.DrawLine(leftMargin, headerHeight + cellSize.Height * i, leftMargin + chartSize.Width, headerHeight + cellSize.Height * i, borderLinePaint);
                }

                var itemPaint = new Paint();
                itemPaint.Color = FillColor;
                var selectedItemPaint = new Paint();
                selectedItemPaint.Color = Color.Argb(255, 255, 192, 255);
                // draw contents
                textPaint.Color = Color.Black;
                for (int i = 1; i < numOfDays + 1; i++) // 日曜始まり
                {
                    // Day i sits at zero-based offset firstDayPos + i - 1 from the grid's first
                    // cell. The remainder after dividing by 7 gives its column and the quotient
                    // gives its row. For example, with firstDayPos 3, day 5 has offset 7, so it
                    // goes in column 0 of row 1.
                    int weekPos = (firstDayPos + i - 1) % 7;
                    int weekInMonth = (firstDayPos + i - 1) / 7;
                    var cellRect = new Rect((int)(leftMargin + cellSize.Width * weekPos), (int)(headerHeight + cellSize.Height * weekInMonth), (int)(leftMargin + cellSize.Width * (weekPos + 1)), (int)(headerHeight + cellSize.Height * (weekInMonth + 1)));
                    var blockRectF = new RectF(cellRect);
                    blockRectF.Inset((int)Dp2Px(2), (int)Dp2Px(2));

                    // Records are matched by the day of month of StartDatetime alone; month and
                    // year are not checked here.
                    var taskRecordItems = DataSource.TaskRecordItemDocuments.FindAll((FirestoreService.TaskRecordItemDocuments item) =>
                    {
                        return i == item.StartDatetime.Day;
                    });
                    if (taskRecordItems.Count > 0)
                    {
                        // Sums the records from a seed of (0, 0). Item1 accumulates worked area
                        // and Item2 accumulates distance.
                        var totalWorkedArea = taskRecordItems.Aggregate((0.0, 0.0), (result, current) => (result.Item1 + current.WorkedArea, result.Item2 + current.Distance));
                        var distanceText = AgriBusNaviApplication.Instance.NaviService.NaviSettings.GetDistanceTextFrom(totalWorkedArea.Item2);
                        var areaText = AgriBusNaviApplication.Instance.NaviService.NaviSettings.GetAreaTextFrom(totalWorkedArea.Item1);

                        var isSelected = false;

                        // On the rebuild pass the block's rectangle is stored for tapping. On
                        // later passes the block is highlighted if its day equals the day of the
                        // selected item's first record.
                        if (currentDateTime != DataSource.CurrentDate)
                        {
                            var drawItem = new WorkReportDrawItem();
                            drawItem.taskRecordItems = taskRecordItems;
                            drawItem.itemRect = blockRectF;
                            DrawItems.Add(drawItem);
                        }
                        else
                        {
                            if (selectedItem != null)
                            {
                                isSelected = i == selectedItem.taskRecordItems.First().StartDatetime.Day;
                            }
                        }

                        canvas.DrawRoundRect(blockRectF, Dp2Px(8), Dp2Px(8), isSelected ? selectedItemPaint : itemPaint);

                        textPaint.Color = Color.Black;
                        var totalLayoutText = $"{distanceText}\n{areaText}";
                        textPaint.TextSize = Dp2Px(12);
                        var layout = StaticLayout.Builder.Obtain(totalLayoutText, 0, totalLayoutText.Length, textPaint, (int)(blockRectF.Width() - Dp2Px(4))).SetAlignment(Android.Text.Layout.Alignment.AlignNormal).Build();
                        canvas.Save();
                        // The totals start 16 dp below the block's top so that they sit under the
                        // day number drawn at the cell's top.
                        canvas.Translate(blockRectF.Left + Dp2Px(2), blockRectF.Top + Dp2Px(16));
                        layout.Draw(canvas);
                        canvas.Restore();
                    }
                    textPaint.Color = Color.Rgb(97, 97, 97);
                    textPaint.TextSize = Dp2Px(12);
                    var dayText = $"{i}";
                    var dayLayout = StaticLayout.Builder.Obtain(dayText, 0, dayText.Length, textPaint, cellRect.Width()).SetAlignment(Android.Text.Layout.Alignment.AlignCenter).Build();
                    canvas.Save();
                    canvas.Translate(cellRect.Left, cellRect.Top + Dp2Px(2)); // 日付の行では2pxラベルのエリアから少しずらす
                    dayLayout.Draw(canvas);
                    canvas.Restore();
                }

                // Storing the date after drawing makes the next Draw for the same month take the
                // reuse path.
                currentDateTime = DataSource.CurrentDate;
            }
        }


        protected override void OnTapReport(float x, float y)
        {
            // Blocks are inset inside separate cells, so at most one rectangle contains the tap
            // point. A tap outside every block changes nothing.
            DrawItems.ForEach((WorkReportDrawItem drawItem) => 
            {
                if (drawItem.itemRect.Contains(x, y))
                {
                    selectedItem = drawItem;
                    ActionListsner.OnTapTaskRecordItems(drawItem.taskRecordItems);
                    Invalidate();
                }
            });
        }
    }
}

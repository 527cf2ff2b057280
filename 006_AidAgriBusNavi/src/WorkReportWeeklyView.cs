/*
 * Draws a one-week timetable: hour rows down the left, seven day columns starting at
 * DataSource.CurrentDate, each headed by its weekday and date, and task records as rounded blocks
 * placed by time. Helpers inherited from the base view supply the paints, draw the hour rows and
 * compute each block's lane and vertical extent. As in the monthly view, DrawItems is rebuilt only
 * when CurrentDate differs from currentDateTime. Otherwise the existing items are filtered by day
 * and redrawn, with itemRect recomputed on every draw so that tap hit-tests use current positions.
 * Finally the view's height is set to fit every hour row from BeginHour to EndHour.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Icu.Text;
using Android.Icu.Util;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Aid.AgriBusNavi.WorkReportBaseView;
using static Android.Graphics.Paint;

namespace Aid.AgriBusNavi
{
    // 週間作業記録ビュー
    public class WorkReportWeeklyView : WorkReportBaseView
    {
        private static string TAG = "WorkReportWeeklyView";

        public WorkReportWeeklyView(Context context)
            : base(context)
        {
            Initialize();
        }
        public WorkReportWeeklyView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }
        public WorkReportWeeklyView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }
        public WorkReportWeeklyView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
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

            GenerateWorkStartEndTime();

            var (textPaint, borderLinePaint, itemPaint, selectedItemPaint) = CreatePaints();

            float headerHeight = Dp2Px(48);
            float leftMargin = Dp2Px(8);
            float rightMargin = Dp2Px(8);
            float bottomMargin = Dp2Px(8);
            float xMargin = Dp2Px(4);
            float lineWidth = Dp2Px(1);

            int leftLabelWidth = (int)Dp2Px(48);
            int hourHeight = (int)Dp2Px(64);
            // The width left after the margins, the label column and the gap is split into seven
            // columns and truncated. For example, a 1000 px canvas at density 2 loses 16 + 96 + 8
            // + 16 = 136 px, leaving 864 / 7 ≈ 123 px per column.
            int colWidth = (int)((canvas.Width - rightMargin - leftLabelWidth - xMargin - leftMargin) / 7f);
            int blockXMargin = hourHeight / 4;

            // This is the x origin of the first day column. The column lines use rightMargin in
            // its place, and the two coincide because both margins are 8 dp.
            float rightMarginWidth = leftMargin + leftLabelWidth + xMargin;

            // hour
            DrawHourRows(canvas, textPaint, borderLinePaint, leftMargin, leftLabelWidth, rightMargin + leftLabelWidth + xMargin, colWidth * 7, headerHeight, hourHeight);

            Calendar calendar = Calendar.Instance;
            // Months are zero-based, hence Month - 1. The first column is CurrentDate itself,
            // whatever its weekday.
            calendar.Set(DataSource.CurrentDate.Year, DataSource.CurrentDate.Month - 1, DataSource.CurrentDate.Day);
            var simpleDateFormat = new SimpleDateFormat("E");
            var simpleDateFormat2 = new SimpleDateFormat("d");

            if (currentDateTime != DataSource.CurrentDate)
            {
                DrawItems = new List<WorkReportDrawItem>();
            }

            // Grid lines are drawn for every index, while labels and blocks are drawn only for the
            // first seven columns.
            for (int colIndex = 0; colIndex < 9; colIndex++)
            {
                canvas.DrawLine(rightMargin + leftLabelWidth + xMargin + colWidth * colIndex, headerHeight, rightMargin + leftLabelWidth + xMargin + colWidth * colIndex, headerHeight + hourHeight * (EndHour - BeginHour), borderLinePaint);

                if (colIndex < 7)
                {
                    textPaint.TextSize = Dp2Px(12);
                    var text = simpleDateFormat.Format(calendar.Time);
                    StaticLayout layout = StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, colWidth).SetAlignment(Android.Text.Layout.Alignment.AlignCenter).Build();
                    canvas.Save();
                    canvas.Translate(rightMargin + leftLabelWidth + xMargin + colWidth * colIndex, bottomMargin);
                    layout.Draw(canvas);
                    canvas.Restore();

                    textPaint.TextSize = Dp2Px(16);
                    text = simpleDateFormat2.Format(calendar.Time);
                    layout = StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, colWidth).SetAlignment(Android.Text.Layout.Alignment.AlignCenter).Build();
                    canvas.Save();
                    // The date number goes below the weekday label, offset by 14 dp plus the 4 dp
                    // gap.
                    canvas.Translate(rightMargin + leftLabelWidth + xMargin + colWidth * colIndex, bottomMargin + Dp2Px(14) + xMargin);
                    layout.Draw(canvas);
                    canvas.Restore();

                    if (DataSource != null && DataSource.TaskRecordItemDocuments != null)
                    {
                        int day = calendar.Get(CalendarField.Date);

                        var taskRecordItems = DataSource.TaskRecordItemDocuments.FindAll((FirestoreService.TaskRecordItemDocuments item) =>
                        {
                            return day == item.StartDatetime.Day;
                        });

                        List<WorkReportDrawItem> drawItems;

                        // New items are built for this day's records and kept for tapping. On
                        // later draws of the same date, the stored items for this day are reused
                        // instead.
                        if (currentDateTime != DataSource.CurrentDate)
                        {
                            drawItems = MakeWorkReportDrawItems(taskRecordItems, hourHeight, blockXMargin);
                            DrawItems.AddRange(drawItems);
                        }
                        else
                        {
                            drawItems = DrawItems.FindAll((WorkReportDrawItem item) =>
                            {
                                return day == item.taskRecordItem.StartDatetime.Day;
                            });
                        }

                        for (int j = 0; j < drawItems.Count; j++)
                        {
                            var drawItem = drawItems[j];
                            // The day column is split into numOfColumns equal lanes, and
                            // columnIndex picks the lane. For example, a 120 px column with two
                            // lanes gives lane 1 an x of 60 px past the column start.
                            float w = colWidth / drawItem.numOfColumns;
                            float x = w * drawItem.columnIndex + colWidth * colIndex + rightMarginWidth;
                            float right = x + w;
                            // top and bottom are measured from hour 0, so subtracting hourHeight *
                            // BeginHour shifts them to the first shown row, below the header. Each
                            // edge is then pulled in by one line width. For example, with
                            // hourHeight 128 and BeginHour 6, a top of 1024 lands 256 px, two
                            // rows, below the header.
                            drawItem.itemRect = new RectF(x + lineWidth, drawItem.top + headerHeight + lineWidth - (hourHeight * BeginHour), right - lineWidth, drawItem.bottom + headerHeight - lineWidth - (hourHeight * BeginHour));

                            // Selection is compared by reference, so it holds only while the item
                            // objects in DrawItems are reused.
                            canvas.DrawRoundRect(drawItem.itemRect, Dp2Px(2), Dp2Px(2), drawItem == selectedItem ? selectedItemPaint : itemPaint);
                        }
                    }
                }
                // The calendar advances one day per column so that each column shows the next
                // date.
                calendar.Add(CalendarField.Date, 1);
            }

            currentDateTime = DataSource.CurrentDate;
            
            // hourHeight
            ViewGroup.LayoutParams lp = LayoutParameters;
            // The height covers the header, the bottom margin and one hourHeight per hour from
            // BeginHour to EndHour.
            lp.Height = (int)(headerHeight + bottomMargin + ((EndHour - BeginHour) * hourHeight));
            LayoutParameters = lp;
        }
    }
}

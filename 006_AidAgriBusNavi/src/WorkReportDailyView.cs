/*
 * Draws one day's work records as blocks on an hour grid, then resizes itself. Each Draw widens
 * the hour range to fit the records and draws the rows. It rebuilds the blocks when the data
 * source's date has changed, places and labels each block in its column, and sets the layout
 * height to match the range.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Aid.AgriBusNavi
{
    // 日間作業記録ビュー
    public class WorkReportDailyView : WorkReportBaseView
    {
        public WorkReportDailyView(Context context)
            : base(context)
        {
            // Each constructor calls Initialize so the hour range has its default before the first
            // Draw.
            Initialize();
        }
        public WorkReportDailyView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }
        public WorkReportDailyView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }
        public WorkReportDailyView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// The day's records as blocks on an hour scale, each labelled with its name and worked
        /// area.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            GenerateWorkStartEndTime();

            var (textPaint, borderLinePaint, itemPaint, selectedItemPaint) = CreatePaints();

            float headerHeight = Dp2Px(16);
            float leftMargin = Dp2Px(8);
            float rightMargin = Dp2Px(8);
            float bottomMargin = Dp2Px(8);
            float xMargin = Dp2Px(4);
            int leftLabelWidth = (int)Dp2Px(48);
            // Truncated to whole pixels: at density 2 an hour is 128 px.
            int hourHeight = (int)Dp2Px(64);
            float left = leftMargin + leftLabelWidth + xMargin;
            float colWidth = canvas.Width - rightMargin - left;

            DrawHourRows(canvas, textPaint, borderLinePaint, leftMargin, leftLabelWidth, left, colWidth, headerHeight, hourHeight);

            if (DataSource != null && DataSource.TaskRecordItemDocuments != null)
            {
                // As in the weekly view, the blocks are made again only when the shown date changes.
                if (currentDateTime != DataSource.CurrentDate)
                {
                    // Blocks are at least a quarter hour high, 32 px at 128 px per hour.
                    // Rebuilding makes new objects, so an earlier selection no longer matches any
                    // block.
                    DrawItems = MakeWorkReportDrawItems(DataSource.TaskRecordItemDocuments, hourHeight, hourHeight / 4);
                }

                foreach (var drawItem in DrawItems)
                {
                    float w = colWidth / drawItem.numOfColumns;
                    float x = left + w * drawItem.columnIndex;
                    // Top and bottom count from midnight, so the BeginHour rows are subtracted: a
                    // 9:30 start at 128 px per hour with BeginHour 8 lands 1216 - 1024 = 192 px
                    // below the header. The rectangle is kept for tap hit-testing.
                    drawItem.itemRect = new RectF(x + xMargin, drawItem.top + headerHeight - (hourHeight * BeginHour), x + w - xMargin, drawItem.bottom + headerHeight - (hourHeight * BeginHour));
                    canvas.DrawRoundRect(drawItem.itemRect, Dp2Px(2), Dp2Px(2), drawItem == selectedItem ? selectedItemPaint : itemPaint);

                    var text = $"{drawItem.taskRecordItem.Name}\n{AgriBusNaviApplication.Instance.NaviService.NaviSettings.GetAreaTextFrom(drawItem.taskRecordItem.WorkedArea)}";
                    // The text width is the block width less the 2 dp inset that the translation
                    // applies on each side.
                    var textLayout = StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, (int)(drawItem.itemRect.Width() - Dp2Px(4))).SetAlignment(Android.Text.Layout.Alignment.AlignNormal).Build();
                    canvas.Save();
                    canvas.Translate(drawItem.itemRect.Left + Dp2Px(2), drawItem.itemRect.Top + Dp2Px(2));
                    textLayout.Draw(canvas);
                    canvas.Restore();
                }
                // Recorded only after drawing, so the next Draw with the same date reuses the
                // blocks and their selection.
                currentDateTime = DataSource.CurrentDate;
            }

            ViewGroup.LayoutParams lp = LayoutParameters;
            // For 8:00 to 17:00 at 128 px per hour the body is 9 × 128 = 1152 px plus header and
            // bottom margin; assigning LayoutParameters asks for a new layout at that height.
            lp.Height = (int)(headerHeight + bottomMargin + ((EndHour - BeginHour) * hourHeight));
            LayoutParameters = lp;
        }
    }
}

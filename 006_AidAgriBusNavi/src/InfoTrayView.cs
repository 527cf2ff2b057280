/*
 * Draws a translucent panel that shows either a summary of the current task or a colour legend for
 * one numeric track attribute, and turns touch gestures into clicks and legend zoom and pan. All
 * sizes are derived from a scale factor that OnSizeChanged computes against a fixed reference
 * size. Setting Item builds the colour-attribute set, and SwitchTrackInfo, UpdateTrackInfo and the
 * AttributeName setter move SelectedIndex; a negative index means task-summary mode. Draw reads
 * this state and chooses DrawTaskInfo or DrawAttributeLegend. BarScale and BarOffset are changed
 * only by gestures and are passed to the legend on each draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using System;

namespace Aid.AgriBusNavi
{
    public class InfoTrayView : ExtendedView, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener
    {
        #region Definition

        /// <summary>
        /// Reference width and height, in pixels, against which the real view size is compared to
        /// derive Scale.
        /// </summary>
        public const int RefWidth = 320;

        public const int RefHeight = 520;

        /// <summary>
        /// Unscaled margin; Draw multiplies it by Scale, while the legend receives it unscaled as
        /// its boundary margin.
        /// </summary>
        public const float RefMargin = 20.0f;

        public const int NumOfViewContents = 3;

        private float _Scale;
        private Android.Graphics.Typeface _Typeface;
        private GeoInfoItem _Item;

        #endregion

        #region Property

        private AgriBusNaviApplication AgriBusNaviApplication
        {
            get;
            set;
        }

        private AgriBusNaviService NaviService
        {
            get;
            set;
        }

        private AndroidX.Core.View.GestureDetectorCompat GestureDetector
        {
            get;
            set;
        }

        /// <summary>
        /// Setting Scale also pushes the value into AttributeLegend, so the legend must already
        /// exist; Initialize creates it before its first assignment of Scale.
        /// </summary>
        public float Scale
        {
            get
            {
                return this._Scale;
            }
            private set
            {
                this._Scale = value;
                this.AttributeLegend.Scale = this.Scale;
            }
        }

        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// In task-summary mode (negative SelectedIndex) the title is the localized task-info name;
        /// otherwise it is the localized name of the selected attribute.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.SelectedIndex < 0)
                {
                    return this.TaskInfoLocalizedName;
                }
                else
                {
                    return this.NumericAttributeInfoLocalizedName;
                }
            }
        }

        public GeoInfoItemColorAttributes GeoInfoItemColorAttributes
        {
            get;
            set;
        }

        /// <summary>
        /// The colour-attribute set is rebuilt only when a different item is assigned, but
        /// UpdateTrackInfo runs on every assignment, so reassigning the same item still refreshes
        /// the selected attribute. SelectedIndex is kept across items and is checked again against
        /// the new attribute set, falling back to -1 if that index yields no attribute.
        /// </summary>
        public GeoInfoItem Item
        {
            get
            {
                return this._Item;
            }
            set
            {
                if (this._Item != value)
                {
                    this._Item = value;
                    if (this.Item == null)
                    {
                        this.GeoInfoItemColorAttributes = null;
                    }
                    else
                    {
                        this.GeoInfoItemColorAttributes = new GeoInfoItemColorAttributes(this.NaviService.TextLocalizationTable);
                        this.GeoInfoItemColorAttributes.AppendFrom(this.Item);
                    }
                }
                this.UpdateTrackInfo();
            }
        }

        private Aid.GeoInfo.View.AttributeLegend AttributeLegend
        {
            get;
            set;
        }

        private bool NumericAttributeInfoUpdated
        {
            get;
            set;
        }

        public string NumericAttributeInfoName
        {
            get;
            private set;
        }

        private Aid.GeoInfo.NumericAttributeInfo NumericAttributeInfo
        {
            get;
            set;
        }

        public Aid.GeoInfo.View.NumericAttributeColorInfo NumericAttributeColorInfo
        {
            get;
            set;
        }

        public string TaskInfoLocalizedName
        {
            get;
            private set;
        }

        public string NumericAttributeInfoLocalizedName
        {
            get;
            private set;
        }

        public bool ShowCurrentValue
        {
            get;
            set;
        }

        /// <summary>
        /// Raw attribute value sampled on each Draw; the legend shows a smoothed version of it.
        /// </summary>
        public float? CurrentValue
        {
            get;
            set;
        }

        /// <summary>
        /// Index into the item's colour attributes; -1 selects the task summary instead of a
        /// legend.
        /// </summary>
        private int SelectedIndex
        {
            get;
            set;
        } = -1;

        /// <summary>
        /// Start of the visible part of the legend bar, kept between 0 and (BarScale - 1) /
        /// BarScale by the gesture handlers.
        /// </summary>
        private float BarOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Legend zoom factor, kept between 1 and 4 by OnScroll; 1 shows the whole bar.
        /// </summary>
        private float BarScale
        {
            get;
            set;
        } = 1.0f;

        public IClickListener ClickListener
        {
            get;
            set;
        }

        public string AttributeName
        {
            get
            {
                if (this.NumericAttributeInfo == null)
                {
                    return string.Empty;
                }
                return this.NumericAttributeInfo.Name;
            }
            // Selects an attribute by name. The name is resolved through GetTrackColorInfo, which
            // also returns its index so that later SwitchTrackInfo calls continue from it. If
            // either the attribute info or the colour info is missing, or there is no item, the
            // view falls back to task-summary mode.
            set
            {
                if (this.GeoInfoItemColorAttributes != null)
                {
                    string localizedName;
                    Aid.GeoInfo.NumericAttributeInfo numericAttributeInfo;
                    Aid.GeoInfo.View.NumericAttributeColorInfo numericAttributeColorInfo;
                    int selectedIndex;

                    this.GeoInfoItemColorAttributes.GetTrackColorInfo(value, out localizedName, out numericAttributeInfo, out numericAttributeColorInfo, out selectedIndex);
                    if (numericAttributeInfo != null && numericAttributeColorInfo != null)
                    {
                        this.SelectedIndex = selectedIndex;
                        if (string.IsNullOrEmpty(localizedName))
                        {
                            this.NumericAttributeInfoLocalizedName = this.AttributeName;
                        }
                        else
                        {
                            this.NumericAttributeInfoLocalizedName = localizedName;
                        }
                        this.NumericAttributeInfo = numericAttributeInfo;
                        this.NumericAttributeInfoName = numericAttributeInfo.Name;
                        this.NumericAttributeColorInfo = numericAttributeColorInfo;
                        // Marks a fresh selection so that the next legend draw shows the new
                        // current value directly instead of blending it with the previous
                        // attribute's value.
                        this.NumericAttributeInfoUpdated = true;
                    }
                    else
                    {
                        this.SelectedIndex = -1;
                        this.NumericAttributeInfoLocalizedName = string.Empty;
                        this.NumericAttributeInfo = null;
                        this.NumericAttributeInfoName = string.Empty;
                        this.NumericAttributeColorInfo = null;
                    }
                }
                else
                {
                    this.SelectedIndex = -1;
                    this.NumericAttributeInfoLocalizedName = string.Empty;
                    this.NumericAttributeInfo = null;
                    this.NumericAttributeInfoName = string.Empty;
                    this.NumericAttributeColorInfo = null;
                }
            }
        }

        public Android.Graphics.Typeface Typeface
        {
            get
            {
                return this._Typeface;
            }
            // Like Scale, the typeface is forwarded to the legend; when it is null, Draw uses
            // monospace for the view's own text.
            set
            {
                this._Typeface = value;
                this.AttributeLegend.Typeface = this.Typeface;
            }
        }

        #endregion

        #region Constructor

        public InfoTrayView(Context context) : base(context)
        {
            this.Initialize(context);
        }

        public InfoTrayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(context);
        }

        public InfoTrayView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize(context);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Uses the smaller of the two ratios so that content laid out for 320x520 fits both ways.
        /// For example, w=640 and h=520 give scaleX=2 and scaleY=1, so Scale=1.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            float scaleX = (float)w / InfoTrayView.RefWidth;
            float scaleY = (float)h / InfoTrayView.RefHeight;
            this.Scale = Math.Min(scaleX, scaleY);
        }

        /// <summary>
        /// Gestures are processed only while IsValid; otherwise the event goes straight to the base
        /// view.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (this.IsValid)
            {
                if (this.GestureDetector.OnTouchEvent(e))
                {
                    return true;
                }
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Draws nothing beyond the base view when invalid. Otherwise it draws the panel, then the
        /// title, then either the attribute legend or the task summary. The Paint and RectF are
        /// disposed after each frame.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            if (this.IsValid == false)
            {
                return;
            }

            using (var paint = new Paint(PaintFlags.AntiAlias))
            using (RectF rect = new RectF())
            {
                this.DrawBase(canvas, paint, rect);

                if (this.Typeface == null)
                {
                    paint.SetTypeface(Android.Graphics.Typeface.Monospace);
                }
                else
                {
                    paint.SetTypeface(this.Typeface);
                }

                float margin = InfoTrayView.RefMargin * this.Scale;
                // Vertical gap, in scaled pixels, that the layout methods add between text lines.
                float bottomLineOffset = 15.0f * this.Scale;
                float top;

                this.DrawTitle(canvas, paint, bottomLineOffset, out top);

                if (this.NumericAttributeInfo != null)
                {
                    // The current value is sampled again on every frame from the task recorder
                    // module, so the shown value follows the recorder while the view redraws.
                    this.CurrentValue = this.GetCurrentAttibute(this.NaviService.GuidanceController.TaskRecorderModule);
                    this.DrawAttributeLegend(canvas, paint, bottomLineOffset, margin, top);
                }
                else
                {
                    this.DrawTaskInfo(canvas, paint, bottomLineOffset, top);
                }
            }
        }

        /// <summary>
        /// Places the title baseline one line height below the top plus bottomLineOffset; Ascent is
        /// negative, so Leading - Ascent is a positive height. That baseline is returned in top,
        /// and later content is laid out below it.
        /// </summary>
        private void DrawTitle(Canvas canvas, Paint paint, float bottomLineOffset, out float top)
        {
            float textSize = 40.0f * this.Scale;
            paint.TextSize = textSize;

            float top1;
            var fm1 = paint.GetFontMetrics();
            top1 = fm1.Leading - fm1.Ascent + bottomLineOffset;

            float x = this.Width / 2;
            float y = top1;
            paint.Color = Color.Argb(255, 220, 220, 220);
            paint.TextAlign = Paint.Align.Center;

            canvas.DrawText(this.Title, x, y, paint);

            top = top1;
        }

        /// <summary>
        /// Works only for TaskRecordItem. It stacks the field name, field area, worked area,
        /// completion ratio, distance and work time downward from the title baseline, adding one
        /// line height plus a gap for each row.
        /// </summary>
        private void DrawTaskInfo(Canvas canvas, Paint paint, float bottomLineOffset, float top)
        {
            if (this.Item == null || (this.Item is TaskRecordItem) == false)
            {
                return;
            }

            float x, y;
            float textSize;
            Paint.FontMetrics fm;
            float fmOffset;
            string str;

            TaskRecordItem item = this.Item as TaskRecordItem;

            y = top;

            // FeldName
            textSize = 48.0f * this.Scale;
            paint.TextSize = textSize;
            fm = paint.GetFontMetrics();
            fmOffset = fm.Leading - fm.Ascent;
            y += fmOffset + bottomLineOffset * 1.5f;

            x = this.Width / 2;
            paint.Color = Color.Argb(255, 64, 64, 64);
            paint.TextAlign = Paint.Align.Center;

            // A dash placeholder stands in for a missing or empty field name.
            str = string.Format("{0}", string.IsNullOrEmpty(item.FieldName) ? "----------" : item.FieldName);
            canvas.DrawText(str, x, y, paint);

            // FeldArea
            textSize = 40.0f * this.Scale;
            paint.TextSize = textSize;
            fm = paint.GetFontMetrics();
            fmOffset = fm.Leading - fm.Ascent;
            double fieldArea = item.FieldArea;
            y += fmOffset + bottomLineOffset;

            str = string.Format("({0})", this.NaviService.NaviSettings.GetAreaTextFrom(fieldArea));
            canvas.DrawText(str, x, y, paint);

            // Area
            textSize = 48.0f * this.Scale;
            paint.TextSize = textSize;
            fm = paint.GetFontMetrics();
            fmOffset = fm.Leading - fm.Ascent;
            // The later rows are right-aligned on a column whose width matches an "00:00:00"
            // string at this text size. The column is centred in the view, so its right edge is at
            // (Width + width) / 2.
            float width = paint.MeasureText("00:00:00");

            paint.TextAlign = Paint.Align.Right;
            x = (this.Width + width) / 2;
            double area = 0.0;
            // Worked area is summed over all added task records, each contributing its worked area
            // minus its overlapped area.
            foreach (TaskRecordItem recordItem in this.NaviService.AddedTaskRecords)
            {
                area += recordItem.WorkedArea - recordItem.OverlappedArea;
            }
            y += fmOffset + bottomLineOffset * 2;

            str = this.NaviService.NaviSettings.GetAreaTextFrom(area);
            canvas.DrawText(str, x, y, paint);

            // Area Ratio
            double areaRatio = 0.0;
            // A zero field area shows a placeholder and avoids dividing by zero.
            if (fieldArea == 0)
            {
                str = "--.- %";
            }
            else
            {
                // Only records whose field area exactly equals the current item's field area add
                // to the ratio. For example, records with 300 and 200 net worked area on a field
                // of 1000 give 30 + 20 = 50.0 %.
                foreach (TaskRecordItem recordItem in this.NaviService.AddedTaskRecords)
                {
                    if (recordItem.FieldArea == fieldArea)
                    {
                        areaRatio += (recordItem.WorkedArea - recordItem.OverlappedArea) / recordItem.FieldArea * 100;
                    }
                }
                str = string.Format("{0} %", areaRatio.ToString("0.0"));
            }
            y += fmOffset + bottomLineOffset;
            canvas.DrawText(str, x, y, paint);

            // Distance
            double distance = 0.0;

            // Distance and work time are totals over all added task records, and work time sums
            // each record's end time minus its start time.
            foreach (TaskRecordItem recordItem in this.NaviService.AddedTaskRecords)
            {
                distance += recordItem.Distance;
            }
            y += fmOffset + bottomLineOffset;

            str = this.NaviService.NaviSettings.GetDistanceTextFrom(distance);
            canvas.DrawText(str, x, y, paint);

            // Work Time
            TimeSpan workTime = TimeSpan.Zero;

            foreach (TaskRecordItem recordItem in this.NaviService.AddedTaskRecords)
            {
                workTime += recordItem.EndTime.Subtract(recordItem.StartTime);
            }
            y += fmOffset + bottomLineOffset;

            str = string.Format("{0}", workTime.ToString("hh\\:mm\\:ss"));
            width = paint.MeasureText(str);
            canvas.DrawText(str, x, y, paint);
        }

        /// <summary>
        /// Places the legend under the title and sizes it to the space left above the bottom
        /// margin. The legend width is the reference width times Scale rather than the view width.
        /// When a current value is shown, its text line is also subtracted from the legend height.
        /// </summary>
        private void DrawAttributeLegend(Canvas canvas, Paint paint, float bottomLineOffset, float margin, float top)
        {
            float textSize;
            Paint.FontMetrics fm;
            float fmOffset;
            string str;

            float top1 = top;
            this.AttributeLegend.Top = top1 + bottomLineOffset * 1.5f;
            this.AttributeLegend.Width = InfoTrayView.RefWidth * this.Scale;

            this.AttributeLegend.BarScale = this.BarScale;
            this.AttributeLegend.BarOffset = this.BarOffset;

            float x, y;
            // Smooths the displayed value with a 90/10 moving blend. For example, a shown value of
            // 10 and a new sample of 20 give 11 on the next frame. The blend is skipped right
            // after a new attribute is selected, and when the legend has no value yet, so the
            // first sample is shown directly.
            if (this.ShowCurrentValue && this.CurrentValue != null)
            {
                if (this.AttributeLegend.CurrentValue != null && this.NumericAttributeInfoUpdated == false)
                {
                    this.AttributeLegend.CurrentValue = this.AttributeLegend.CurrentValue.Value * 9.0f / 10.0f + this.CurrentValue.Value / 10.0f;
                }
                else
                {
                    this.AttributeLegend.CurrentValue = this.CurrentValue.Value;
                    this.NumericAttributeInfoUpdated = false;
                }

                textSize = 48.0f * this.Scale;
                paint.TextSize = textSize;
                fm = paint.GetFontMetrics();
                fmOffset = fm.Leading - fm.Ascent;
                y = this.Height - margin;

                x = this.Width / 2;
                // The value is formatted with the attribute's own format string and followed by
                // its unit.
                str = string.Format("{0} {1}", this.AttributeLegend.CurrentValue.Value.ToString(this.NumericAttributeInfo.Format), this.NumericAttributeInfo.Unit);
                paint.Color = Color.Argb(255, 64, 64, 64);
                paint.TextAlign = Paint.Align.Center;
                canvas.DrawText(str, x, y, paint);

                this.AttributeLegend.Height = this.Height - this.AttributeLegend.Top - margin - fmOffset - bottomLineOffset;
            }
            else
            {
                // Clearing the legend value makes the next shown value start from the raw sample
                // instead of a stale one.
                this.AttributeLegend.CurrentValue = null;

                this.AttributeLegend.Height = this.Height - this.AttributeLegend.Top - margin - bottomLineOffset;
            }

            this.AttributeLegend.Draw(canvas, this.NumericAttributeInfo, this.NumericAttributeColorInfo);
        }

        /// <summary>
        /// Returns null when no attribute is selected or the module has no attribute with the
        /// selected name. Otherwise it finds the module's attribute info by name and uses that info
        /// object as the key for the module's current track-point attribute value.
        /// </summary>
        public float? GetCurrentAttibute(Aid.AgriBusNavi.Guidance.MobileModule mobileModule)
        {
            if (this.NumericAttributeInfo == null)
            {
                return null;
            }

            Aid.GeoInfo.NumericAttributeInfo numericAttributeInfo;
            if (mobileModule.TrackPointAttributeInfo.TryGetValue(this.NumericAttributeInfo.Name, out numericAttributeInfo))
            {
                return mobileModule.TrackPointAttribute[numericAttributeInfo];
            }
            return null;
        }

        /// <summary>
        /// Draws a half-transparent white rounded panel over the whole view with a darker strip
        /// behind the title. The corner radius is a twentieth of the height, using integer
        /// division. For example, Height=400 gives radius 20 and a strip from y=10 to y=50, inset
        /// 10 on each side with radius 10.
        /// </summary>
        private void DrawBase(Canvas canvas, Paint paint, RectF rect)
        {
            paint.SetARGB(128, 255, 255, 255);
            paint.SetStyle(Paint.Style.Fill);

            int _rounded = this.Height / 20;

            rect.Left = 0;
            rect.Top = 0;
            rect.Right = this.Width;
            rect.Bottom = this.Height;
            canvas.DrawRoundRect(rect, _rounded, _rounded, paint);

            paint.SetARGB(128, 0, 0, 0);

            rect.Left = _rounded / 2;
            rect.Top = _rounded / 2;
            rect.Right = this.Width - _rounded / 2;
            rect.Bottom = _rounded / 2 + _rounded * 2;
            canvas.DrawRoundRect(rect, _rounded / 2, _rounded / 2, paint);
        }

        #endregion

        #region Method

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(Context context)
        {
            // With a null context, initialization stops before the legend and gesture detector are
            // created.
            if (context == null)
            {
                return;
            }
            // The service and the task-info title come from the application object only when the
            // application context is an AgriBusNaviApplication.
            if (context.ApplicationContext is AgriBusNaviApplication)
            {
                this.AgriBusNaviApplication = (AgriBusNaviApplication)context.ApplicationContext;
                this.NaviService = this.AgriBusNaviApplication.NaviService;

                this.TaskInfoLocalizedName = this.AgriBusNaviApplication.GetString(Resource.String.TitleTaskInfo);
            }

            this.AttributeLegend = new Aid.GeoInfo.View.AttributeLegend();
            this.AttributeLegend.Width = InfoTrayView.RefWidth;
            // Initial unscaled legend size; DrawAttributeLegend replaces both dimensions on every
            // draw.
            this.AttributeLegend.Height = 416.0f;
            this.AttributeLegend.BoundaryMargin = InfoTrayView.RefMargin;

            this.Scale = 1.0f;

            this.Focusable = true;

            // This view is both the gesture listener and the double-tap listener, so the methods
            // below receive the events fed in by OnTouchEvent.
            this.GestureDetector = new AndroidX.Core.View.GestureDetectorCompat(context, this);
            this.GestureDetector.SetOnDoubleTapListener(this);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update()
        {
            if (this.IsValid == true)
            {
                this.Enabled = true;
                this.Alpha = 1.0f;
                this.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                this.Enabled = false;
                this.Alpha = 0.0f;
                this.Visibility = Android.Views.ViewStates.Invisible;
            }
        }

        /// <summary>
        /// 履歴情報表示切替処理
        /// </summary>
        public void SwitchTrackInfo()
        {
            if (this.GeoInfoItemColorAttributes != null)
            {
                this.SelectedIndex++;
                if (this.GeoInfoItemColorAttributes.NumOfAttributes <= this.SelectedIndex)
                {
                    this.SelectedIndex = -1;
                }
            }
            else
            {
                this.SelectedIndex = -1;
            }

            this.UpdateTrackInfo();
        }

        /// <summary>
        /// 履歴情報更新処理
        /// </summary>
        public void UpdateTrackInfo()
        {
            if (this.SelectedIndex < 0)
            {
                this.NumericAttributeInfoLocalizedName = this.TaskInfoLocalizedName;
                this.NumericAttributeInfo = null;
                this.NumericAttributeInfoName = string.Empty;
                this.NumericAttributeColorInfo = null;
                return;
            }
            if (this.GeoInfoItemColorAttributes != null)
            {
                string localizedName;
                Aid.GeoInfo.NumericAttributeInfo numericAttributeInfo;
                Aid.GeoInfo.View.NumericAttributeColorInfo numericAttributeColorInfo;
                this.GeoInfoItemColorAttributes.GetTrackColorInfo(this.SelectedIndex, out localizedName, out numericAttributeInfo, out numericAttributeColorInfo);
                if (numericAttributeInfo != null && numericAttributeColorInfo != null)
                {
                    this.NumericAttributeInfoLocalizedName = localizedName;
                    this.NumericAttributeInfo = numericAttributeInfo;
                    this.NumericAttributeInfoName = numericAttributeInfo.Name;
                    this.NumericAttributeColorInfo = numericAttributeColorInfo;
                    this.NumericAttributeInfoUpdated = true;
                    return;
                }

                this.SelectedIndex = -1;
                this.NumericAttributeInfoLocalizedName = string.Empty;
                this.NumericAttributeInfo = null;
                this.NumericAttributeInfoName = string.Empty;
                this.NumericAttributeColorInfo = null;
            }
            else
            {
                this.SelectedIndex = -1;
                this.NumericAttributeInfoLocalizedName = string.Empty;
                this.NumericAttributeInfo = null;
                this.NumericAttributeInfoName = string.Empty;
                this.NumericAttributeColorInfo = null;
            }
        }

        #endregion

        #region interface GestureDetector.IOnGestureListener

        /// <summary>
        /// Returning true here makes OnTouchEvent report the down event as handled, so the view
        /// goes on receiving the rest of the gesture.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return true;
        }

        /// <summary>
        /// A long press is forwarded to the click listener, if one is set.
        /// </summary>
        public void OnLongPress(MotionEvent e)
        {
            if (this.ClickListener != null)
            {
                this.ClickListener.OnLongClick();
            }
        }

        /// <summary>
        /// Horizontal drags zoom the legend bar and vertical drags pan it. Each scroll event must
        /// move more than 16 pixels along its main axis to count, and each qualifying event changes
        /// the value by one step.
        /// </summary>
        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            if (Math.Abs(distanceX) > Math.Abs(distanceY))
            {
                if (Math.Abs(distanceX) > 16)
                {
                    // The bar position at the middle of the visible part (offset plus half of
                    // 1/BarScale) is kept across the zoom. For example, scale 1 and offset 0 give
                    // the middle 0.5; zooming to 1.5 gives offset 0.5 - 0.333 = 0.167. The result
                    // is then clamped so the visible part stays inside the bar.
                    float value = this.BarOffset + ((0.5f / this.BarScale));
                    float unit = 0.5f;
                    // A positive distanceX means the finger moved left, which zooms out by 0.5
                    // down to 1; moving right zooms in by 0.5 up to 4.
                    if (Math.Sign(distanceX) > 0)
                    {
                        this.BarScale = Math.Max(1.0f, this.BarScale - unit);
                    }
                    else
                    {
                        this.BarScale = Math.Min(4.0f, this.BarScale + unit);
                    }
                    this.BarOffset = value - ((0.5f / this.BarScale));
                    this.BarOffset = Math.Min(Math.Max(0.0f, this.BarOffset), (this.BarScale - 1.0f) / this.BarScale);
                    this.Invalidate();
                }
            }
            else
            {
                if (Math.Abs(distanceY) > 16)
                {
                    // The pan step is BarScale / 100 of the bar, so at scale 2 each step is 0.02
                    // and the offset can reach 0.5. A negative distanceY means the finger moved
                    // down and lowers the offset.
                    float unit = 100.0f;
                    if (Math.Sign(distanceY) < 0)
                    {
                        this.BarOffset = Math.Max(0.0f, this.BarOffset - this.BarScale / unit); 
                    }
                    else
                    {
                        this.BarOffset = Math.Min((this.BarScale - 1.0f) / this.BarScale, this.BarOffset + this.BarScale / unit);
                    }
                    this.Invalidate();
                }
            }
            return true;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        /// <summary>
        /// Fires the click callback on the up event of a tap, which includes the first tap of a
        /// double tap.
        /// </summary>
        public bool OnSingleTapUp(MotionEvent e)
        {
            if (this.ClickListener != null)
            {
                this.ClickListener.OnClick();
            }
            return true;
        }

        #endregion

        #region interface GestureDetector.IOnDoubleTapListener

        public bool OnDoubleTap(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// A double tap resets zoom and pan to the full bar and redraws.
        /// </summary>
        public bool OnDoubleTapEvent(MotionEvent e)
        {
            this.BarScale = 1.0f;
            this.BarOffset = 0.0f;
            this.Invalidate();
            return true;
        }

        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            return true;
        }

        #endregion

        #region interface InfoTrayView.IClickListener

        /// <summary>
        /// Callbacks that a host supplies through ClickListener to receive single taps and long
        /// presses on the view.
        /// </summary>
        public interface IClickListener
        {
            void OnClick();
            void OnLongClick();
        }

        #endregion
    }
}

/*
 * Draws a two-position slide switch. A base bitmap is stretched over the whole view, and a top
 * knob, scaled with it, is placed along the width by SidePosition. SidePosition reads the current
 * value of an animation whose single element is restarted from that value towards each new target.
 * State is derived from the target, not from the drawn position. Touches move the target to the
 * finger's x, and releasing snaps it to 0 or 1.
 */
namespace Aid.AgriBusNavi
{
    using Aid.Utility;
    using Android.Graphics;
    using Android.Util;
    using Android.Content;


    public class SlideButton : ExtendedView
    {
        #region Public constant


        public const float DefaultSidePosition = 0.0f;


        #endregion


        #region Public enumeration


        /// <summary>
        /// The button states.
        /// </summary>
        public enum ButtonState
        {
            Left,
            Right
        }


        #endregion


        #region Public property


        private Bitmap _ButtonTop;

        /// <summary>
        /// The setter reads Width and Height from the new bitmap, so a bitmap must be given; the
        /// source rectangle then covers all of it. Both ButtonTop and ButtonBase must be set before
        /// the first Draw.
        /// </summary>
        public Bitmap ButtonTop
        {
            get
            {
                return this._ButtonTop;
            }
            set
            {
                this._ButtonTop = value;
                this._ButtonTopSourceRect.Left = this._ButtonTopSourceRect.Top = 0;
                this._ButtonTopSourceRect.Right = this.ButtonTop.Width;
                this._ButtonTopSourceRect.Bottom = this.ButtonTop.Height;
            }
        }

        private Bitmap _ButtonBase;

        public Bitmap ButtonBase
        {
            get
            {
                return this._ButtonBase;
            }
            set
            {
                this._ButtonBase = value;
                this._ButtonBaseSourceRect.Left = this._ButtonBaseSourceRect.Top = 0;
                this._ButtonBaseSourceRect.Right = this.ButtonBase.Width;
                this._ButtonBaseSourceRect.Bottom = this.ButtonBase.Height;
            }
        }

        public float SidePosition
        {
            get
            {
                return this._SidePositionAnimation.GetValue();
            }
            // The target goes through Calc.TrimValue with bounds 0 and 1 and is compared with the
            // element's current end value. Only a new target restarts the element, starting from
            // the value being shown at that moment.
            set
            {
                float current = this._SidePositionAnimation.GetValue();
                float last = this._SidePositionAnimation[0].EndValue;
                float normalized = Calc.TrimValue(value, 0f, 1f);
                if (normalized != last)
                {
                    this._SidePositionAnimation[0].StartValue = current;
                    this._SidePositionAnimation[0].EndValue = normalized;
                    this._SidePositionAnimation.ResetRefTimerCount();
                }
            }
        }


        #endregion


        #region Private property


        private Animation<float> _SidePositionAnimation = new Animation<float>();

        private Rect _ButtonTopSourceRect = new Rect();

        private Rect _ButtonBaseSourceRect = new Rect();

        private RectF _ButtonBaseRectF = new RectF();

        private RectF _ButtonTopRectF = new RectF();

        /// <summary>
        /// Decided from the target end value, not the shown position: a target of 0.4 counts as
        /// Left even while the knob is still drawn near the right.
        /// </summary>
        public ButtonState State
        {
            get
            {
                if (this._SidePositionAnimation[0].EndValue < 0.5f)
                {
                    return ButtonState.Left;
                }
                else
                {
                    return ButtonState.Right;
                }
            }
            set
            {
                if (this.State == value)
                {
                    return;
                }
                // Setting a state moves the target to the matching end, 0 for Left and 1 for
                // Right. Setting the current state does nothing.
                this.SidePosition = (value == ButtonState.Left) ? 0.0f : 1.0f;
            }
        }


        #endregion


        #region Constructor

        public SlideButton(Context context) : base(context)
        {
            this.Initialize();
        }

        public SlideButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize();
        }

        public SlideButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize();
        }


        #endregion


        #region Public method

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        /// <summary>
        /// The knob's scale is the smaller of the view-to-base ratios on each axis. Example: a
        /// 100x40 base bitmap in a 200x60 view gives ratios 2 and 1.5, so a 40x40 knob becomes
        /// 60x60. At SidePosition 0.5 its left edge sits at 0.5*(200-60)=70.
        /// </summary>
        public override void Draw(Android.Graphics.Canvas canvas)
        {
            base.Draw(canvas);

            // Draw the base button.
            this._ButtonBaseRectF.Left = this._ButtonBaseRectF.Top = 0;
            this._ButtonBaseRectF.Right = this.Width;
            this._ButtonBaseRectF.Bottom = this.Height;
            canvas.DrawBitmap(this.ButtonBase, this._ButtonBaseSourceRect, this._ButtonBaseRectF, null);

            // Calculate the size of the top button.
            float baseWidth = this.Width;
            float baseHeight = this.Height;
            float hRatio = baseWidth / this.ButtonBase.Width;
            float vRatio = baseHeight / this.ButtonBase.Height;
            float minRatio = System.Math.Min(hRatio, vRatio);
            float topWidth = minRatio * this.ButtonTop.Width;
            float topHeight = minRatio * this.ButtonTop.Height;

            // Draw the top button.
            float x = this.SidePosition * (baseWidth - topWidth);
            this._ButtonTopRectF.Left = x;
            this._ButtonTopRectF.Top = 0;
            this._ButtonTopRectF.Right = x + topWidth;
            // The knob is anchored to the top edge; its height follows the scale, not the view
            // height.
            this._ButtonTopRectF.Bottom = topHeight;
            canvas.DrawBitmap(this.ButtonTop, this._ButtonTopSourceRect, this._ButtonTopRectF, null);
        }

        /// <summary>
        /// Down and Move set the target to the touch x as a fraction of the width, and the last
        /// pointer in order decides. Up snaps to whichever end State names. Every event is reported
        /// as handled.
        /// </summary>
        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            base.OnTouchEvent(e);

            int count = e.HistorySize;
            int pointers = e.PointerCount;

            if (e.Action == Android.Views.MotionEventActions.Down || e.Action == Android.Views.MotionEventActions.Move)
            {
                for (int p = 0; p < pointers; p++)
                {
                    int id = e.GetPointerId(p);
                    float x = e.GetX(p);
                    this.SidePosition = x / this.Width;
                }

                for (int i = 0; i < count; i++)
                {
                    for (int p = 0; p < pointers; p++)
                    {
                        int id = e.GetPointerId(p);
                        float x = e.GetX(p);
                        this.SidePosition = x / this.Width;
                    }
                }
            }
            else if (e.Action == Android.Views.MotionEventActions.Up)
            {
                // Example: released at 0.6 of the width, State is Right, so the target becomes 1.
                this.SidePosition = (this.State == ButtonState.Left) ? 0.0f : 1.0f;
            }

            return true;
        }


        #endregion


        #region Private method


        /// <summary>
        /// The animation element must exist before SidePosition is set, because the setter reads
        /// element 0. With both ends at 0, the initial SidePosition of 0 matches the target and
        /// restarts nothing.
        /// </summary>
        private void Initialize()
        {
            this._SidePositionAnimation.Add(AnimationElement.GetLinearAnimationFloat(0f, 0f, 100));
            this.Focusable = true;
            this.SidePosition = 0.0f;

            return;
        }


        #endregion


    }
}

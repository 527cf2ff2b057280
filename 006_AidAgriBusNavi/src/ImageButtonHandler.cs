/*
 * Drives the face bitmap of an ImageView-based button from a logical state, with timed and
 * continuous blinking. BindTo attaches a handler to a view, wires its Click and LongClick
 * subscribers and adds it to a static list shared by all handlers. Each call of
 * UpdateBoundButtonHandlers runs Update on every handler in that list. Update picks the state to
 * show and hands any change of face to the UI thread. ImageViewContainer only stores a view
 * together with its layout position, size and alignment values.
 */
namespace Aid.AgriBusNavi
{
    public class ImageButtonHandler
    {
        #region Public constant

        /// <summary>
        /// Default continuous blink period and lit part, in the units of
        /// TimerCountUtility.TimerCount. With these values the button shows its State for half of
        /// each 1600-tick cycle and LowLight for the rest.
        /// </summary>
        public const int DefaultVContinuousBlinkInterval = 1600;

        public const int DefaultVContinuousBlinkOnTime = 800;


        #endregion


        #region Private static field

        /// <summary>
        /// Handlers currently bound to a view. Every read and write takes the lock on
        /// _BoundButtonHandlersSyncRoot, so binding on one thread and updating on another do not
        /// interleave.
        /// </summary>
        private static object _BoundButtonHandlersSyncRoot = new object();
        private static System.Collections.Generic.List<ImageButtonHandler> _BoundButtonHandlers = new System.Collections.Generic.List<ImageButtonHandler>();


        #endregion


        #region Public static property

        /// <summary>
        /// Face that Unbind puts on a button after its handler is detached, replacing the blank
        /// face. When it is null, the blank face stays.
        /// </summary>
        public static Android.Graphics.Bitmap DefaultButtonFace
        {
            get;
            set;
        }


        #endregion


        #region Public eveent

        /// <summary>
        /// This event is raised when the button is clicked.
        /// </summary>
        public event System.EventHandler Click;

        /// <summary>
        /// This event is raised when the button is long clicked.
        /// </summary>
        public event System.EventHandler<Android.Views.View.LongClickEventArgs> LongClick;


        #endregion


        #region Button state enununration

        /// <summary>
        /// Update never chooses UnInitialized. It marks the shown face as unknown, so the next
        /// ViewState assignment always counts as a change.
        /// </summary>
        public enum ButtonState
        {
            UnInitialized = -1,
            Normal,
            HighLight,
            LowLight,
            Notify
        }


        #endregion


        #region Public property

        /// <summary>
        /// Logical state requested by the caller. Update shows it unless a blink phase overrides it
        /// with HighLight or LowLight.
        /// </summary>
        public ButtonState State
        {
            get;
            set;
        }

        /// <summary>
        /// Face state last applied to the view. It is kept apart from State so the bitmap is
        /// replaced only when what is shown actually changes.
        /// </summary>
        private ButtonState _ViewState = ButtonState.UnInitialized;

        private ButtonState ViewState
        {
            get
            {
                return this._ViewState;
            }
            set
            {
                // Equal values return at once, so repeated Update calls with an unchanged state
                // post no work to the UI thread.
                if (value != this._ViewState)
                {
                    this._ViewState = value;
                    switch (this._ViewState)
                    {
                        case ButtonState.Normal:
                            // The bitmap swap goes through RunOnUiThread so the view is touched
                            // only on the UI thread, whichever thread calls Update. The
                            // null-conditional calls skip the swap if the button was unbound
                            // before the posted action ran.
                            this.Activity.RunOnUiThread(() =>
                            {
                                this.ImageButton?.SetImageBitmap(this.ButtonFaceNormal);
                                this.ImageButton?.Invalidate();
                            });
                            break;
                        case ButtonState.HighLight:
                            this.Activity.RunOnUiThread(() =>
                            {
                                this.ImageButton?.SetImageBitmap(this.ButtonFaceHighLight);
                                this.ImageButton?.Invalidate();
                            });
                            break;
                        case ButtonState.LowLight:
                            this.Activity.RunOnUiThread(() =>
                            {
                                this.ImageButton?.SetImageBitmap(this.ButtonFaceLowLight);
                                this.ImageButton?.Invalidate();
                            });
                            break;
                        case ButtonState.Notify:
                            this.Activity.RunOnUiThread(() =>
                            {
                                this.ImageButton?.SetImageBitmap(this.ButtonFaceNotify);
                                this.ImageButton?.Invalidate();
                            });
                            break;
                    }
                }
            }
        }

        public Android.App.Activity Activity
        {
            get;
            private set;
        }

        public Android.Widget.ImageView ImageButton
        {
            get;
            private set;
        }

        public Android.Graphics.Bitmap ButtonFaceNormal
        {
            get;
            set;
        }

        public Android.Graphics.Bitmap ButtonFaceHighLight
        {
            get;
            set;
        }

        public Android.Graphics.Bitmap ButtonFaceLowLight
        {
            get;
            set;
        }

        public Android.Graphics.Bitmap ButtonFaceBlank
        {
            get;
            set;
        }

        public Android.Graphics.Bitmap ButtonFaceNotify
        {
            get;
            private set;
        }

        // Blinking
        public bool Blinking
        {
            get;
            private set;
        }

        public ulong BlinkStartTime
        {
            get;
            private set;
        }

        public int BlinkTime
        {
            get;
            private set;
        }

        public int BlinkOnTime
        {
            get;
            private set;
        }

        public int BlinkInterval
        {
            get;
            private set;
        }

        // Continuous blinking
        public bool ContinuousBlinking
        {
            get;
            set;
        }

        public int ContinuousBlinkInterval
        {
            get;
            set;
        }

        public int ContinuousBlinkOnTime
        {
            get;
            set;
        }


        #endregion


        #region Constructor

        /// <summary>
        /// Only activity is checked for null; it is needed to reach the UI thread. The continuous
        /// blink timings start at the defaults and can be changed afterwards.
        /// </summary>
        public ImageButtonHandler(Android.App.Activity activity, Android.Graphics.Bitmap normalFace, Android.Graphics.Bitmap highLightFace, Android.Graphics.Bitmap lowLightFace, Android.Graphics.Bitmap blankFace, Android.Graphics.Bitmap notificationFace)
        {
            if (activity is null)
            {
                throw new System.ArgumentNullException();
            }

            this.Activity = activity;
            this.ButtonFaceNormal = normalFace;
            this.ButtonFaceHighLight = highLightFace;
            this.ButtonFaceLowLight = lowLightFace;
            this.ButtonFaceBlank = blankFace;
            this.ButtonFaceNotify = notificationFace;

            this.ContinuousBlinkInterval = ImageButtonHandler.DefaultVContinuousBlinkInterval;
            this.ContinuousBlinkOnTime = ImageButtonHandler.DefaultVContinuousBlinkOnTime;
        }


        #endregion


        #region Publid method

        public void BindTo(ImageViewContainer buttonContainer)
        {
            this.BindTo(buttonContainer.ImageView);
        }

        /// <summary>
        /// Rebinding the same view does nothing. Binding a new view first detaches the old one,
        /// which gets the blank face, then shows the normal face on the new view at once on the
        /// calling thread.
        /// </summary>
        public void BindTo(Android.Widget.ImageView button)
        {
            if (button == this.ImageButton)
            {
                return;
            }

            if (this.ImageButton != null)
            {
                this.UnbindFrom(this.ImageButton);
            }

            this.ImageButton = button;
            this.ImageButton.SetImageBitmap(this.ButtonFaceNormal);
            // Reset so the next Update reassigns the face, even if the computed state equals the
            // one shown on the previous view.
            this._ViewState = ButtonState.UnInitialized;

            // The event's current delegate is attached as one unit. Handlers added to Click or
            // LongClick after binding reach the view only after the next BindTo.
            if (this.Click != null)
            {
                this.ImageButton.Click += this.Click;
            }

            if (this.LongClick != null)
            {
                this.ImageButton.LongClick += this.LongClick;
            }
            // Bind button handler

            lock (ImageButtonHandler._BoundButtonHandlersSyncRoot)
            {
                // Contains prevents double registration, which would make
                // UpdateBoundButtonHandlers update the same handler twice per call.
                if (!ImageButtonHandler._BoundButtonHandlers.Contains(this))
                {
                    ImageButtonHandler._BoundButtonHandlers.Add(this);
                }
            }
        }

        /// <summary>
        /// With nothing bound, this only clears ImageButton. Otherwise the view first gets the
        /// blank face from UnbindFrom, then DefaultButtonFace if one is set.
        /// </summary>
        public void Unbind()
        {
            Android.Widget.ImageView button = this.ImageButton;
            if (button != null)
            {
                this.UnbindFrom(button);
                if (ImageButtonHandler.DefaultButtonFace != null)
                {
                    button.SetImageBitmap(ImageButtonHandler.DefaultButtonFace);
                }
            }
            this.ImageButton = null;
        }

        /// <summary>
        /// Acts on the currently bound ImageButton and throws InvalidOperationException when none
        /// is bound. It removes this handler from the shared list, shows the blank face and
        /// detaches the event delegates.
        /// </summary>
        private void UnbindFrom(Android.Widget.ImageView button)
        {
            if (this.ImageButton == null)
            {
                throw new System.InvalidOperationException();
            }

            // Unbind button handler
            lock (ImageButtonHandler._BoundButtonHandlersSyncRoot)
            {
                if (ImageButtonHandler._BoundButtonHandlers.Contains(this))
                {
                    ImageButtonHandler._BoundButtonHandlers.Remove(this);
                }
            }

            this.ImageButton.SetImageBitmap(this.ButtonFaceBlank);

            // Removing the current delegate undoes what BindTo attached only when the event's
            // subscribers are the same as at binding time.
            if (this.Click != null)
            {
                this.ImageButton.Click -= this.Click;
            }

            if (this.LongClick != null)
            {
                this.ImageButton.LongClick -= this.LongClick;
            }
            this.ImageButton = null;
        }

        /// <summary>
        /// Sets the normal face directly, without going through ViewState, and requires a bound
        /// view.
        /// </summary>
        public void UpdateImageButton()
        {
            this.ImageButton.SetImageBitmap(this.ButtonFaceNormal);
        }

        /// <summary>
        /// interval and onTime share the units of TimerCountUtility.TimerCount, and time counts
        /// whole cycles. An onTime longer than the interval is rejected. Blinking starts from the
        /// current count and overrides continuous blinking until it ends.
        /// </summary>
        public void Blink(int interval, int onTime, int time)
        {
            if (interval < onTime)
            {
                throw new System.ArgumentException();
            }
            this.Blinking = true;
            this.BlinkOnTime = onTime;
            this.BlinkInterval = interval;
            this.BlinkTime = time;

            this.BlinkStartTime = Aid.Utility.TimerCountUtility.TimerCount;
        }

        /// <summary>
        /// Picks the face for this moment and assigns it to ViewState, which redraws only on
        /// change. Example for Blink(1000, 400, 3): at 250 ticks, div 0 and mod 250 give HighLight.
        /// At 2500, div 2 and mod 500 give LowLight. At 3000, div 3 reaches BlinkTime, so blinking
        /// ends and State is shown.
        /// </summary>
        public void Update()
        {
            ButtonState nextState = this.State;

            if (this.Blinking)
            {
                ulong diff = Aid.Utility.TimerCountUtility.TimerCount - this.BlinkStartTime;

                int div = (int)diff / this.BlinkInterval;
                int mod = (int)diff % this.BlinkInterval;

                // The tick that ends blinking already falls through to State, not to a blink face.
                if (this.BlinkTime <= div)
                {
                    this.Blinking = false;
                }
                else if (0 < mod && mod <= this.BlinkOnTime)
                {
                    // mod 0, the first tick of each cycle, counts as off; ticks 1 to BlinkOnTime
                    // are lit.
                    nextState = ButtonState.HighLight;
                }
                else
                {
                    nextState = ButtonState.LowLight;
                }
            }
            else if (this.ContinuousBlinking)
            {
                // The phase comes from the absolute count rather than a start time, so all
                // continuously blinking buttons with the same interval flash in step. With the
                // defaults, count 3300 gives 100 and 4000 gives 800, so State is shown; 4001 gives
                // 801, so LowLight is shown.
                ulong diff = Aid.Utility.TimerCountUtility.TimerCount % (ulong)this.ContinuousBlinkInterval;
                if (0 < diff && diff <= (ulong)this.ContinuousBlinkOnTime)
                {
                    nextState = this.State;
                }
                else
                {
                    nextState = ButtonState.LowLight;
                }
            }
            this.ViewState = nextState;
        }

        /// <summary>
        /// The list lock is held for the whole loop, so a BindTo or Unbind on another thread waits
        /// until every handler has been updated.
        /// </summary>
        public static void UpdateBoundButtonHandlers()
        {
            lock (ImageButtonHandler._BoundButtonHandlersSyncRoot)
            {
                for (int i = 0; i < ImageButtonHandler._BoundButtonHandlers.Count; i++)
                {
                    ImageButtonHandler._BoundButtonHandlers[i].Update();
                }
            }
        }


        #endregion


    }

    /// <summary>
    /// Pairs an ImageView with the position, size and alignment values given at construction. The
    /// class only stores them, and Scale starts at 1.
    /// </summary>
    public class ImageViewContainer
    {
        #region Public property

        // Scaling

        public float Scale { get; set; } = 1.0f;

        // Layout params to be restored on, e.g., configuration change
        public int OriginalTop
        {
            get;
            private set;
        }

        public int OriginalLeft
        {
            get;
            private set;
        }

        public int OriginalWidth
        {
            get;
            private set;
        }

        public int OriginalHeight
        {
            get;
            private set;
        }

        // Alignment on, e.g., configuration change
        public int HorizontalAlign
        {
            get;
            private set;
        }

        public int VerticalAlign
        {
            get;
            private set;
        }

        public Android.Widget.ImageView ImageView
        {
            get;
            private set;
        }


        #endregion


        #region Constructor

        public ImageViewContainer(Android.Widget.ImageView imageView, int left, int top, int width, int height, int horozontalAlign, int verticalAlign)
        {
            this.ImageView = imageView;
            this.OriginalTop = top;
            this.OriginalLeft = left;
            this.OriginalWidth = width;
            this.OriginalHeight = height;
            this.HorizontalAlign = horozontalAlign;
            this.VerticalAlign = verticalAlign;
        }


        #endregion
    }
}

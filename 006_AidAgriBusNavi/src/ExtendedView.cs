/*
 * Records a view's layout width and height at the moment its layout parameters are assigned, so
 * those values can be read back after later changes to the live layout.
 */
namespace Aid.AgriBusNavi
{
    public class ExtendedView : Android.Widget.ImageView
    {
        public int OriginalLayoutWidth
        {
            get;
            private set;
        }

        public int OriginalLayoutHeight
        {
            get;
            private set;
        }

        public override Android.Views.ViewGroup.LayoutParams LayoutParameters
        {
            get
            {
                return base.LayoutParameters;
            }
            set
            {
                // The base setter runs first so the getter returns the new value. Width and Height
                // may hold the negative MatchParent or WrapContent constants rather than pixel
                // sizes.
                base.LayoutParameters = value;
                this.OriginalLayoutWidth = this.LayoutParameters.Width;
                this.OriginalLayoutHeight = this.LayoutParameters.Height;
            }
        }

        public ExtendedView(Android.Content.Context context) : base(context) { }

        public ExtendedView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public ExtendedView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}

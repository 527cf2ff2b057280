namespace Aid.AgriBusNavi
{
    /// <summary>
    /// This class extends the Android.Widget.EditText class.
    /// </summary>
    public class ExtendedEditText : Android.Widget.EditText
    {
        public ExtendedEditText(Android.Content.Context context) : base(context) { }

        public ExtendedEditText(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public ExtendedEditText(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// Sets the right-hand side error icon of the edit box.
        /// </summary>
        public override void SetError(Java.Lang.ICharSequence error, Android.Graphics.Drawables.Drawable icon)
        {
            // Note that every compound drawable is replaced, not just the right one.
            if (error == null)
            {
                base.SetCompoundDrawables(null, null, null, null);
            }
            else
            {
                base.SetCompoundDrawables(null, null, icon, null);
            }
        }
    }
}

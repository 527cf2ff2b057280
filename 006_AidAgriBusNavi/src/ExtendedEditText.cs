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
        /// An empty box is an error; the message of msgResId is shown on it.
        /// </summary>
        public bool ValidateAsRequiredEditText(int msgResId)
        {
            return this.Validate(!string.IsNullOrEmpty(this.Text), msgResId);
        }

        /// <summary>
        /// Text that is no IP address, nor "localhost", is an error.
        /// </summary>
        public bool ValidateAsIPAddressEditText(int msgResId)
        {
            return this.Validate(Aid.Utility.ValidationUtils.ValidateAsIPAddressEditText(this, msgResId), msgResId);
        }

        /// <summary>
        /// Text that is no 16-bit unsigned integer (a port, 0 to 65535) is an error.
        /// </summary>
        public bool ValidateAsInt16EditText(int msgResId)
        {
            return this.Validate(Aid.Utility.ValidationUtils.ValidateAsInt16EditText(this, msgResId), msgResId);
        }

        private bool Validate(bool valid, int msgResId)
        {
            this.Error = valid ? null : this.Context.GetString(msgResId);
            return valid;
        }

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

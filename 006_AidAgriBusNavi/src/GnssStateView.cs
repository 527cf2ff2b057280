/*
 * Shows the GNSS positioning state as an icon chosen from the current fix status and, for two of
 * the statuses, the heading status. Callers set GnssStatus and GPlusHeadingStatus and then call
 * UpdateGnssStateView, because setting the properties alone does not change the image. GnssStatus
 * starts at NoConnection.
 */
namespace Aid.AgriBusNavi
{
    using System;
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Util;
    using Android.Widget;

    using Aid.AgriBusCore;
    using static Aid.Navigation.GnssProperties;

    public class GnssStateView : ImageView
    {
        /// <summary>信号状態</summary>
        public GnssStatusEnum GnssStatus { get; set; } = GnssStatusEnum.NoConnection;

        /// <summary>
        /// Read only for the RtkFix and Sim statuses, where a value of Fixed selects the high icon
        /// variant.
        /// </summary>
        public GnssMblStatusEnum GPlusHeadingStatus { get; set; }

        public GnssStateView(Context context) : base(context)
        {
        }

        public GnssStateView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GnssStateView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public GnssStateView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java view object.
        /// </summary>
        protected GnssStateView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Reads both properties at call time and swaps the drawable. Call it after every property
        /// change that should become visible.
        /// </summary>
        public void UpdateGnssStateView()
        {
            switch(this.GnssStatus)
            {
                case GnssStatusEnum.NoConnection:
                    this.SetImageResource(Resource.Drawable.gnss_invalid_icon);
                    break;
                case GnssStatusEnum.Invalid:
                    this.SetImageResource(Resource.Drawable.gnss_fix_fail_icon);
                    break;
                case GnssStatusEnum.Single:
                    this.SetImageResource(Resource.Drawable.gnss_success_icon);
                    break;
                case GnssStatusEnum.RtkFloat:
                    this.SetImageResource(Resource.Drawable.gnss_correct_fail_icon);
                    break;
                case GnssStatusEnum.RtkFix:
                    // Only a fixed heading picks the high variant; every other heading
                    // status, including its default value, shows the low icon.
                    if (this.GPlusHeadingStatus == GnssMblStatusEnum.Fixed)
                    {
                        this.SetImageResource(Resource.Drawable.gnss_correct_success_high_icon);
                    }
                    else
                    {
                        this.SetImageResource(Resource.Drawable.gnss_correct_success_low_icon);
                    }
                    break;
                case GnssStatusEnum.Sim:
                    // Sim follows the same heading rule as RtkFix but picks from the invalid icon
                    // pair.
                    if (this.GPlusHeadingStatus == GnssMblStatusEnum.Fixed)
                    {
                        this.SetImageResource(Resource.Drawable.gnss_invalid_high_icon);
                    }
                    else
                    {
                        this.SetImageResource(Resource.Drawable.gnss_invalid_low_icon);
                    }
                    break;
                // Any other status leaves whatever image was shown before unchanged.
                default:
                    break;
            }
        }

    }
}

/*
 * A text view that shows the Galaxy keyboard notice only on Samsung devices when the app language
 * is neither Japanese nor English, and otherwise collapses itself. The language flags are read
 * once from the application object at construction. The decision is made again on every measure
 * pass.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Aid.AgriBusNavi
{
	public class SamsungGalaxyKeyboardNotiveView : TextView
	{
		private bool
			 IsJapanese { get; set; } = false;
		private bool
			 IsEnglish { get; set; } = false;

		public SamsungGalaxyKeyboardNotiveView(Context context) : base(context)
		{
			Initialize(context);
		}

		public SamsungGalaxyKeyboardNotiveView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context);
		}

		public SamsungGalaxyKeyboardNotiveView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		private void Initialize(Context context)
		{
			// The cast requires the application context to be an AgriBusNaviApplication; any other
			// type throws InvalidCastException.
			AgriBusNaviApplication AgriBusNaviApplication = (AgriBusNaviApplication)context.ApplicationContext;
			this.IsJapanese = AgriBusNaviApplication.IsJapanese;
			this.IsEnglish = AgriBusNaviApplication.IsEnglish;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			// The manufacturer comparison ignores case, so "samsung" also matches. Setting the
			// text inside OnMeasure keeps the notice in place on every layout pass.
			if (0 == string.Compare(Build.Manufacturer, "Samsung", true) && !(IsJapanese) && !(IsEnglish))
			{
				base.SetText(Resource.String.GalaxyKeyboardNotice_Text);
			}
			else
			{
				this.Visibility = ViewStates.Gone;
			}

			return;
		}
	}
}

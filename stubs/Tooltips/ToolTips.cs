// Stand-in for Com.Tomergoldst.Tooltips (not served): a tooltips manager that keeps the tips it shows by their
// anchor view and tells its listener when one is dismissed. Drawing shows nothing.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Com.Tomergoldst.Tooltips
{
	public class ToolTip : Java.Lang.Object
	{
		public const int PositionLeftTo = 3;
		public const int AlignCenter = 0;
		public const int AlignRight = 2;
		public const int GravityCenter = 0;

		public View AnchorView { get; private set; }
		public string Message { get; private set; }
		public int Position { get; private set; }

		public class Builder : Java.Lang.Object
		{
			private readonly ToolTip _ToolTip = new ToolTip();

			public Builder(Context context, View anchorView, ViewGroup rootView, string message, int position)
			{
				_ToolTip.AnchorView = anchorView;
				_ToolTip.Message = message;
				_ToolTip.Position = position;
			}

			/// <summary>
			/// These setters ignore their arguments and only return the builder, so alignment,
			/// gravity, elevation, colours and text size are not kept. The library's builder stores
			/// them for drawing the tip.
			/// </summary>
			public Builder SetAlign(int align) => this;
			public Builder SetGravity(int gravity) => this;
			public Builder SetElevation(float elevation) => this;
			public Builder SetBackgroundColor(int color) => this;
			public Builder SetTextColor(int color) => this;
			public Builder SetTextSize(float size) => this;
			public ToolTip Build() => _ToolTip;
		}
	}

	public class ToolTipsManager : Java.Lang.Object
	{
		public interface ITipListener
		{
			void OnTipDismissed(View p0, int anchorViewId, bool p2);
		}

		private readonly ITipListener _Listener;
		private readonly Dictionary<View, ToolTip> _Shown = new Dictionary<View, ToolTip>();

		public ToolTipsManager(ITipListener listener) { _Listener = listener; }

		public View Show(ToolTip toolTip)
		{
			_Shown[toolTip.AnchorView] = toolTip;
			return toolTip.AnchorView;
		}

		public bool FindAndDismiss(View anchorView)
		{
			if (anchorView == null || !_Shown.Remove(anchorView)) return false;
			_Listener?.OnTipDismissed(anchorView, anchorView.Id, false);
			return true;
		}
	}
}

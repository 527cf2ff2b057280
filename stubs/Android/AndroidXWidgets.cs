// Stand-in for the AndroidX and Material widgets the app's layouts and code name: containers that are
// plain view groups, buttons and check boxes that are the platform's, a view pager that shows the
// fragment of its current page, tabs kept in step with it, a drawer, a snackbar that only logs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Fragment.App;

namespace AndroidX.CardView.Widget
{
	public class CardView : global::Android.Widget.FrameLayout
	{
		public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace AndroidX.ConstraintLayout.Widget
{
	public class ConstraintLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public int CircleRadius { get; set; }
		}

		public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
	}
}

namespace AndroidX.Core.Widget
{
	public class NestedScrollView : global::Android.Widget.FrameLayout
	{
		public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Refreshing { get; set; }
		/// <summary>
		/// Nothing here raises Refresh, while the library raises it when the user pulls the view
		/// down.
		/// </summary>
		public event EventHandler Refresh;
	}
}

namespace AndroidX.DrawerLayout.Widget
{
	public class DrawerLayout : ViewGroup
	{
		public interface IDrawerListener
		{
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
		}

		private readonly List<IDrawerListener> _Listeners = new List<IDrawerListener>();
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool IsOpen { get; private set; }
		public void AddDrawerListener(IDrawerListener listener) => _Listeners.Add(listener);
		/// <summary>
		/// Open and Close here act at once and only call OnDrawerOpened or OnDrawerClosed, while
		/// the library animates the drawer and also reports slide offsets and state changes to its
		/// listeners.
		/// </summary>
		public void Open() { if (IsOpen) return; IsOpen = true; foreach (var l in _Listeners.ToList()) l.OnDrawerOpened(this); }
		public void Close() { if (!IsOpen) return; IsOpen = false; foreach (var l in _Listeners.ToList()) l.OnDrawerClosed(this); }
	}
}

namespace AndroidX.AppCompat.App
{
	public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
	{
		/// <summary>The toolbar's navigation button opens the drawer, or closes it when open.</summary>
		public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			if (toolbar != null && drawerLayout != null) toolbar.NavigationClicked = () => { if (drawerLayout.IsOpen) drawerLayout.Close(); else drawerLayout.Open(); };
		}
		/// <summary>
		/// SyncState does nothing here, while the library updates the navigation icon to match
		/// whether the drawer is open.
		/// </summary>
		public void SyncState() { }
		public virtual void OnDrawerClosed(global::Android.Views.View drawerView) { }
		public virtual void OnDrawerOpened(global::Android.Views.View drawerView) { }
		public virtual void OnDrawerSlide(global::Android.Views.View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged(int newState) { }
	}
}

namespace AndroidX.ViewPager2.Adapter
{
	/// <summary>Pages that are fragments; the pager shows the fragment of its current page.</summary>
	public abstract class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
	{
		protected FragmentStateAdapter(FragmentActivity fragmentActivity) { Manager = fragmentActivity.SupportFragmentManager; }
		protected FragmentStateAdapter(AndroidX.Fragment.App.Fragment fragment) { Manager = fragment.ChildFragmentManager; }
		internal FragmentManager Manager { get; }
		public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);
		/// <summary>
		/// Both throw here, while the library's adapter creates and binds the holders that host its
		/// pages.
		/// </summary>
		public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => throw new NotSupportedException();
		public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) => throw new NotSupportedException();
	}
}

namespace AndroidX.ViewPager2.Widget
{
	/// <summary>Shows one page of its adapter: the fragment of the current item, attached on the main looper.</summary>
	public class ViewPager2 : ViewGroup
	{
		public abstract class OnPageChangeCallback : Java.Lang.Object
		{
			public virtual void OnPageSelected(int position) { }
		}

		private AndroidX.RecyclerView.Widget.RecyclerView.Adapter _Adapter;
		private readonly List<OnPageChangeCallback> _Callbacks = new List<OnPageChangeCallback>();
		private readonly Dictionary<int, AndroidX.Fragment.App.Fragment> _Pages = new Dictionary<int, AndroidX.Fragment.App.Fragment>();
		private AndroidX.Fragment.App.Fragment _Shown;

		public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs) { }

		private int _CurrentItem;
		/// <summary>Setting it shows that page, as SetCurrentItem does.</summary>
		public int CurrentItem { get => _CurrentItem; set => SetCurrentItem(value, true); }
		/// <summary>
		/// This is stored but nothing reads it, since this pager has no swipe gestures at all.
		/// </summary>
		public bool UserInputEnabled { get; set; } = true;

		public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter
		{
			get => _Adapter;
			set
			{
				_Adapter = value;
				_Pages.Clear();
				_CurrentItem = 0;
				Post(() => Show(_CurrentItem));
			}
		}

		public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => _Callbacks.Add(callback);
		/// <summary>
		/// smoothScroll is ignored, so the page changes at once, while the library can animate the
		/// scroll.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (_Adapter == null || _Adapter.ItemCount == 0) return;
			item = Math.Clamp(item, 0, _Adapter.ItemCount - 1);
			if (item == _CurrentItem && _Shown != null) return;
			_CurrentItem = item;
			Show(item);
		}

		private void Show(int position)
		{
			if (!(_Adapter is AndroidX.ViewPager2.Adapter.FragmentStateAdapter adapter) || position >= adapter.ItemCount) return;
			if (_Shown != null)
			{
				adapter.Manager.RemoveFragment(_Shown);
			}
			if (!_Pages.TryGetValue(position, out var fragment)) _Pages[position] = fragment = adapter.CreateFragment(position);
			adapter.Manager.AddFragment(fragment, 0, "f" + position);
			_Shown = fragment;
			RemoveAllViews();
			if (fragment.View != null)
			{
				(fragment.View.Parent as ViewGroup)?.RemoveView(fragment.View);
				AddView(fragment.View);
			}
			foreach (var callback in _Callbacks.ToList()) callback.OnPageSelected(position);
			PageSelected?.Invoke(position);
		}

		internal event Action<int> PageSelected;
	}
}

namespace AndroidX.ViewPager.Widget
{
	// Named by the app's using lines; nothing of it is called.
	public class ViewPager : ViewGroup
	{
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Google.Android.Material.Button
{
	public class MaterialButton : global::Android.Widget.Button
	{
		public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Google.Android.Material.CheckBox
{
	public class MaterialCheckBox : global::Android.Widget.CheckBox
	{
		public MaterialCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Google.Android.Material.FloatingActionButton
{
	public class FloatingActionButton : global::Android.Widget.ImageButton
	{
		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public void Show() => Visibility = ViewStates.Visible;
		public void Hide() => Visibility = ViewStates.Gone;
	}
}

namespace Google.Android.Material.TextField
{
	public class TextInputEditText : global::Android.Widget.EditText
	{
		public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Google.Android.Material.Tabs
{
	public class TabLayout : global::Android.Widget.HorizontalScrollView
	{
		public class Tab : Java.Lang.Object
		{
			internal TabLayout Parent;
			public string Text { get; private set; }
			public int Position { get; internal set; }
			public Tab SetText(string text) { Text = text; return this; }
			public Tab SetText(int resId) { Text = Parent.Context.GetString(resId); return this; }
			public void Select() => Parent?.SelectTab(this);
		}

		public class TabSelectedEventArgs : EventArgs
		{
			public TabSelectedEventArgs(Tab tab) { Tab = tab; }
			public Tab Tab { get; }
		}

		private readonly List<Tab> _Tabs = new List<Tab>();
		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int SelectedTabPosition { get; private set; } = -1;
		public event EventHandler<TabSelectedEventArgs> TabSelected;
		public Tab NewTab() => new Tab { Parent = this };
		public void AddTab(Tab tab) { tab.Position = _Tabs.Count; _Tabs.Add(tab); if (SelectedTabPosition < 0) SelectedTabPosition = 0; }
		public Tab GetTabAt(int index) => index >= 0 && index < _Tabs.Count ? _Tabs[index] : null;
		public void RemoveAllTabs() { _Tabs.Clear(); SelectedTabPosition = -1; }
		public void SelectTab(Tab tab)
		{
			if (tab == null || SelectedTabPosition == tab.Position) return;
			SelectedTabPosition = tab.Position;
			TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
		}
	}

	/// <summary>Keeps the tabs in step with a view pager: one tab a page, selecting either selects the other.</summary>
	public class TabLayoutMediator : Java.Lang.Object
	{
		public interface ITabConfigurationStrategy
		{
			void OnConfigureTab(TabLayout.Tab tab, int position);
		}

		private readonly TabLayout _Tabs;
		private readonly AndroidX.ViewPager2.Widget.ViewPager2 _Pager;
		private readonly ITabConfigurationStrategy _Strategy;

		/// <summary>
		/// autoRefresh and smoothScroll are ignored, so the tabs are never rebuilt when the
		/// adapter's data changes, as the library does when autoRefresh is true.
		/// </summary>
		public TabLayoutMediator(TabLayout tabLayout, AndroidX.ViewPager2.Widget.ViewPager2 viewPager, bool autoRefresh, bool smoothScroll, ITabConfigurationStrategy tabConfigurationStrategy)
		{
			_Tabs = tabLayout;
			_Pager = viewPager;
			_Strategy = tabConfigurationStrategy;
		}

		public void Attach()
		{
			_Tabs.RemoveAllTabs();
			for (int i = 0; i < (_Pager.Adapter?.ItemCount ?? 0); i++)
			{
				var tab = _Tabs.NewTab();
				_Strategy.OnConfigureTab(tab, i);
				_Tabs.AddTab(tab);
			}
			_Tabs.TabSelected += (sender, e) => _Pager.SetCurrentItem(e.Tab.Position, true);
			_Pager.PageSelected += position => _Tabs.GetTabAt(position)?.Select();
		}
	}
}

namespace Google.Android.Material.Navigation
{
	public class NavigationView : global::Android.Widget.FrameLayout
	{
		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
			public bool Handled { get; set; }
			public IMenuItem MenuItem { get; }
		}

		public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			string menu = attrs?.GetAttributeValue("http://schemas.android.com/apk/res-auto", "menu");
			if (menu != null) new MenuInflater(context).Inflate(context.Resources.IdOfReference(menu), Menu);
		}
		public IMenu Menu { get; } = new global::Android.Views.Menu();
		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
		/// <summary>The user picks an item of the drawer's menu.</summary>
		public void Pick(int itemId) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, Menu.FindItem(itemId)));
	}
}

namespace Google.Android.Material.Snackbar
{
	/// <summary>A snackbar only writes its text to the log.</summary>
	public class Snackbar : Java.Lang.Object
	{
		public const int LengthLong = 0;

		private readonly string _Text;
		private Snackbar(View view, string text) { View = new global::Android.Widget.FrameLayout(view.Context); _Text = text; }
		public View View { get; }
		/// <summary>
		/// The duration is ignored, and View is a new frame layout that is never shown, not the
		/// snackbar's on-screen layout.
		/// </summary>
		public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text);
		public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, view.Context.GetString(resId));
		public void Show() => Log.Info("Snackbar", _Text);
	}
}

namespace Google.Android.Material.BottomSheet
{
	public class BottomSheetBehavior : Java.Lang.Object
	{
		public const int StateCollapsed = 4;
		/// <summary>
		/// This gives a new behaviour on each call and never checks the view, while the library
		/// returns the behaviour set in the view's layout params and throws if there is none.
		/// </summary>
		public static BottomSheetBehavior From(View view) => new BottomSheetBehavior();
		public int State { get; set; } = StateCollapsed;
		public bool Hideable { get; set; }
		/// <summary>
		/// The peek height is ignored.
		/// </summary>
		public void SetPeekHeight(int peekHeight, bool animate) { }
	}
}

namespace Google.Android.Material.Dialog
{
	// Named by the app's using lines; nothing of it is called.
	public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
	{
		public MaterialAlertDialogBuilder(Context context) : base(context) { }
	}
}

namespace AndroidX.Core.View
{
	public class GestureDetectorCompat : Java.Lang.Object
	{
		private readonly global::Android.Views.GestureDetector _Detector;
		public GestureDetectorCompat(Context context, global::Android.Views.GestureDetector.IOnGestureListener listener) { _Detector = new global::Android.Views.GestureDetector(context, listener); }
		public bool OnTouchEvent(global::Android.Views.MotionEvent e) => _Detector.OnTouchEvent(e);
		public void SetOnDoubleTapListener(global::Android.Views.GestureDetector.IOnDoubleTapListener listener) => _Detector.SetOnDoubleTapListener(listener);
	}
}

namespace AndroidX.AppCompat.View.Menu
{
	/// <summary>A menu that tells its callback which item the user picked.</summary>
	public class MenuBuilder : global::Android.Views.Menu
	{
		public interface ICallback
		{
			bool OnMenuItemSelected(MenuBuilder menu, global::Android.Views.IMenuItem item);
			void OnMenuModeChange(MenuBuilder menu);
		}

		private ICallback _Callback;
		public MenuBuilder(Context context) { }
		/// <summary>
		/// The callback is stored, but nothing here calls it, while the library's menu reports each
		/// picked item to it.
		/// </summary>
		public void SetCallback(ICallback callback) => _Callback = callback;
	}

	/// <summary>Shows a menu by its anchor; showing draws nothing.</summary>
	public class MenuPopupHelper : Java.Lang.Object
	{
		public MenuPopupHelper(Context context, MenuBuilder menu, global::Android.Views.View anchorView) { }
		public int Gravity { get; set; }
		public void SetForceShowIcon(bool forceShowIcon) { }
		public void Show() { }
	}
}

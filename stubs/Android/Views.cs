// Stand-in for Android.Views: views that keep their id, visibility, state and listeners (a click
// fires the Click event and the click listener), view groups, and a layout inflater that builds views
// from the app's layout XML so that FindViewById finds them. Drawing draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum LayerType { None = 0, Software = 1, Hardware = 2 }

	[Flags]
	public enum GravityFlags { NoGravity = 0, Left = 3, Top = 48, Right = 5, Bottom = 80, Center = 17, CenterHorizontal = 1, CenterVertical = 16, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112 }

	[Flags]
	public enum SystemUiFlags { Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024, Immersive = 2048, ImmersiveSticky = 4096 }

	[Flags]
	public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
	public enum WindowFeatures { IndeterminateProgress = 5 }

	[Flags]
	public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

	public enum Keycode { Back = 4, VolumeUp = 24, VolumeDown = 25, Enter = 66, Headsethook = 79, MediaPlayPause = 85, MediaNext = 87, MediaPrevious = 88, MediaPlay = 126, MediaPause = 127 }

	public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
		public void SetTheme(int resid) { }
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEventActions Action { get; }
		/// <summary>
		/// Neither property can be set, so every KeyEvent here reads as Down with key code 0.
		/// </summary>
		public Keycode KeyCode { get; }
	}

	public class MotionEvent : Java.Lang.Object
	{
		private MotionEvent(MotionEventActions action, float x, float y) { Action = action; _X = x; _Y = y; }
		private readonly float _X;
		private readonly float _Y;
		/// <summary>
		/// Times and meta state are ignored, and each event has one pointer and no history.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public int PointerCount => 1;
		public int HistorySize => 0;
		public int GetPointerId(int pointerIndex) => pointerIndex;
		public float GetX() => _X;
		public float GetY() => _Y;
		public float GetX(int pointerIndex) => _X;
		public float GetY(int pointerIndex) => _Y;
		public float GetHistoricalX(int pointerIndex, int pos) => _X;
		public float GetHistoricalY(int pointerIndex, int pos) => _Y;
	}

	public static class MeasureSpec
	{
		public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
	}

	public interface IViewParent { }

	public class View : Java.Lang.Object
	{
		public static class MeasureSpec
		{
			public static int GetSize(int measureSpec) => Android.Views.MeasureSpec.GetSize(measureSpec);
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public class ScrollChangeEventArgs : EventArgs
		{
		}

		private ViewStates _Visibility;
		private int _Left, _Top, _Right, _Bottom;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { Inflated(attrs); }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
		protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { Context = Android.App.Application.Context; }

		public Context Context { get; }
		public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.App;
		public int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }
		public View RootView { get { View view = this; while (view.Parent is View parent) view = parent; return view; } }
		public virtual ViewStates Visibility { get => _Visibility; set => _Visibility = value; }
		public virtual bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool Pressed { get; set; }
		public bool KeepScreenOn { get; set; }
		public float Alpha { get; set; } = 1f;
		public StatusBarVisibility SystemUiVisibility { get; set; }
		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Android.Graphics.Drawables.Drawable Background { get; set; }
		/// <summary>
		/// Always null, even when the view is attached, unlike Android.
		/// </summary>
		public Android.OS.IBinder WindowToken => null;
		public bool IsAttachedToWindow => RootView is ViewGroup root && root.IsWindowRoot;

		public int Left { get => _Left; set => _Left = value; }
		public int Top { get => _Top; set => _Top = value; }
		public int Right { get => _Right; set => _Right = value; }
		public int Bottom { get => _Bottom; set => _Bottom = value; }
		public int Width => _Right - _Left;
		public int Height => _Bottom - _Top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public void SetZ(float z) { }
		public void GetLocationOnScreen(int[] location)
		{
			int x = 0, y = 0;
			for (View v = this; v != null; v = v.Parent as View) { x += v._Left; y += v._Top; }
			location[0] = x;
			location[1] = y;
		}

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;

		/// <summary>A click on an enabled view: the view's own action, then the Click event.</summary>
		public virtual bool PerformClick()
		{
			// A disabled view runs no listener and gives false, while Android's performClick calls
			// the click listener whatever the enabled state and leaves that check to touch
			// handling.
			if (!Enabled) return false;
			OnClicked();
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		/// <summary>Calls the click listeners directly, enabled or not; false when there are none.</summary>
		public bool CallOnClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		public void RefreshDrawableState() { }

		/// <summary>What a view does itself when clicked, before its listeners run (a check box toggles).</summary>
		private protected virtual void OnClicked() { }

		/// <summary>The user holds the view: the LongClick event runs.</summary>
		public bool PerformLongClick()
		{
			if (!Enabled || LongClick == null) return false;
			var args = new LongClickEventArgs(true);
			LongClick(this, args);
			return args.Handled;
		}

		/// <summary>Hands a touch to the Touch event, then the view itself.</summary>
		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (Touch != null)
			{
				var args = new TouchEventArgs(true, e);
				Touch(this, args);
				if (args.Handled) return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// A touch clicks on Up alone, with no Down or pressed state needed here, while Android
			// clicks only after a press that began on the view.
			if (e.Action == MotionEventActions.Up && (Clickable || Click != null)) return PerformClick();
			return Clickable;
		}

		/// <summary>
		/// A view with no id keeps -1, so FindViewById(-1) finds it here, where Android returns
		/// null for that id.
		/// </summary>
		public virtual View FindViewById(int id) => id == Id ? this : null;
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		/// <summary>Places the view; a new size reaches OnSizeChanged, then OnLayout runs.</summary>
		public void Layout(int l, int t, int r, int b)
		{
			int oldWidth = Width, oldHeight = Height;
			bool changed = l != _Left || t != _Top || r != _Right || b != _Bottom;
			_Left = l; _Top = t; _Right = r; _Bottom = b;
			if (Width != oldWidth || Height != oldHeight) OnSizeChanged(Width, Height, oldWidth, oldHeight);
			OnLayout(changed, l, t, r, b);
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }
		protected virtual void OnFinishInflate() { }
		internal void FinishInflate() => OnFinishInflate();
		internal virtual void Attach(bool attached) { if (attached) OnAttachedToWindow(); else OnDetachedFromWindow(); }

		public virtual void Draw(Canvas canvas) => OnDraw(canvas);
		protected virtual void OnDraw(Canvas canvas) { }
		public void Invalidate() { }
		public void PostInvalidate() { }
		public bool Post(Action action) { Android.OS.Looper.MainLooper.Post(action, 0); return true; }

		public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
		public virtual void SetBackgroundColor(Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);
		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid, null);
		public void SetLayerType(LayerType layerType, Paint paint) { }
		public void StartAnimation(Android.Views.Animations.Animation animation) { animation?.Run(this); }

		/// <summary>The plain attributes a layout gives every view: text and such are read by the widgets.</summary>
		private void Inflated(IAttributeSet attrs)
		{
			if (attrs == null) return;
			var resources = Resources;
			string id = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "id");
			if (id != null) Id = resources.IdOfReference(id);
			switch (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "visibility"))
			{
				case "gone": _Visibility = ViewStates.Gone; break;
				case "invisible": _Visibility = ViewStates.Invisible; break;
			}
			if (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "enabled") == "false") Enabled = false;
			string tag = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "tag");
			if (tag != null) Tag = new Java.Lang.String(resources.Resolve(tag));
		}

		internal static string TextOf(Context context, IAttributeSet attrs, string name)
		{
			string text = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, name);
			if (text == null) return null;
			var resources = context?.Resources ?? Android.Content.Res.Resources.App;
			int id = resources.IdOfReference(text);
			return id != 0 ? resources.GetString(id) : text;
		}
	}

	public class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(LayoutParams source) : base(source) { }
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
		}

		private readonly List<View> _Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The layout params a child inflated into this group gets: here with margins; a constraint layout gives its own.</summary>
		protected internal virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		internal bool IsWindowRoot { get; set; }
		public int ChildCount => _Children.Count;
		public View GetChildAt(int index) => index >= 0 && index < _Children.Count ? _Children[index] : null;
		public int IndexOfChild(View child) => _Children.IndexOf(child);

		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
			// An index past the end appends here, where Android throws IndexOutOfBoundsException.
			if (index < 0 || index > _Children.Count) _Children.Add(child);
			else _Children.Insert(index, child);
			child.Parent = this;
			if (IsAttachedToWindow) child.Attach(true);
		}

		public virtual void RemoveView(View view)
		{
			if (!_Children.Remove(view)) return;
			if (IsAttachedToWindow) view.Attach(false);
			view.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in _Children.ToList()) RemoveView(child);
		}

		internal override void Attach(bool attached)
		{
			base.Attach(attached);
			foreach (var child in _Children.ToList()) child.Attach(attached);
		}

		public override View FindViewById(int id)
		{
			if (id == Id) return this;
			foreach (var child in _Children)
			{
				var found = child.FindViewById(id);
				if (found != null) return found;
			}
			return null;
		}

		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
			DispatchDraw(canvas);
		}

		/// <summary>
		/// Children are never drawn and Invalidate does nothing, so no view redraws.
		/// </summary>
		protected virtual void DispatchDraw(Canvas canvas) { }
	}

	/// <summary>Builds views from the app's layout XML (Resources/layout), by the class each element names.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
		private static readonly string[] _Packages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
		private static Dictionary<string, Type> _ViewTypes;

		public LayoutInflater(Context context) { Context = context; }
		public Context Context { get; }
		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var element = Context.Resources.LoadXml(resource).Root;
			if (element.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				AddChildren(element, root);
				return root;
			}
			var view = Create(element);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		private View Create(XElement element)
		{
			var view = CreateView(element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName, new XmlAttributeSet(element));
			if (view is ViewGroup group) AddChildren(element, group);
			view.FinishInflate();
			return view;
		}

		private void AddChildren(XElement element, ViewGroup parent)
		{
			foreach (var child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case "requestFocus":
						break;
					case "include":
						// Included layouts are inflated with attachToRoot false, so an included
						// merge layout throws InflateException here while Android allows it, and
						// layout attributes on the include tag are not applied.
						var included = Inflate(Context.Resources.IdOfReference((string)child.Attribute("layout")), parent, false);
						string id = (string)child.Attribute(XName.Get("id", AndroidNamespace));
						if (id != null) included.Id = Context.Resources.IdOfReference(id);
						parent.AddView(included);
						break;
					default:
						var view = Create(child);
						// A view inflated into a parent gets the parent's layout params.
						view.LayoutParameters ??= parent.GenerateDefaultLayoutParams();
						parent.AddView(view);
						break;
				}
			}
		}

		/// <summary>Creates a view by its class name: a plain name is a platform widget, a full name the app's (or a library's) class.</summary>
		public View CreateView(string name, IAttributeSet attrs)
		{
			Type type = FindType(name) ?? throw new InflateException("Binary XML file: Error inflating class " + name);
			var withAttributes = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			try
			{
				if (withAttributes != null) return (View)withAttributes.Invoke(new object[] { Context, attrs });
				// Falls back to a constructor taking only the Context, which Android's inflater
				// does not do, as it needs the Context and AttributeSet constructor.
				return (View)Activator.CreateInstance(type, Context);
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException("Binary XML file: Error inflating class " + name + ": " + e.InnerException.Message, e.InnerException);
			}
		}

		private static Type FindType(string name)
		{
			if (_ViewTypes == null)
			{
				// Class names match ignoring case, unlike Android's inflater.
				var types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
				{
					Type[] all;
					try { all = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
					foreach (var candidate in all.Where(t => typeof(View).IsAssignableFrom(t) && t.FullName != null)) types.TryAdd(candidate.FullName.Replace('+', '.'), candidate);
				}
				_ViewTypes = types;
			}
			if (!name.Contains('.'))
			{
				foreach (var package in _Packages)
				{
					if (_ViewTypes.TryGetValue(package + name, out var platform)) return platform;
				}
			}
			return _ViewTypes.TryGetValue(name, out var type) ? type : null;
		}
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
		public InflateException(string message, System.Exception inner) : base(message, inner) { }
	}

	public class Window : Java.Lang.Object
	{
		private readonly ViewGroup _Content;
		internal Window(Context context, ViewGroup content)
		{
			_Content = content;
			content.IsWindowRoot = true;
			Attributes = new WindowManagerLayoutParams();
		}
		public View DecorView => _Content;
		public WindowManagerLayoutParams Attributes { get; set; }
		public void SetSoftInputMode(SoftInput mode) { }
		public void SetLayout(int width, int height) { }
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay => new Display();
	}

	public class Display : Java.Lang.Object
	{
		/// <summary>
		/// Always Rotation0, and GetRealMetrics copies only density and pixel size.
		/// </summary>
		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
		public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics)
		{
			var metrics = Android.Content.Res.Resources.App.DisplayMetrics;
			outMetrics.Density = metrics.Density;
			outMetrics.WidthPixels = metrics.WidthPixels;
			outMetrics.HeightPixels = metrics.HeightPixels;
		}
	}

	public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

	public interface IMenuItem
	{
		int ItemId { get; }
		bool IsVisible { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon);
		int GroupId { get; }
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		void SetGroupVisible(int group, bool visible);
	}

	/// <summary>A menu that keeps its items (read from Resources/menu by the menu inflater).</summary>
	public class Menu : Java.Lang.Object, IMenu
	{
		private readonly List<IMenuItem> _Items = new List<IMenuItem>();
		public IMenuItem FindItem(int id) => _Items.FirstOrDefault(i => i.ItemId == id);
		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(groupId, itemId, title);
			_Items.Add(item);
			return item;
		}
		public void SetGroupVisible(int group, bool visible) { foreach (var item in _Items.Where(i => i.GroupId == group)) item.SetVisible(visible); }

		private sealed class MenuItem : Java.Lang.Object, IMenuItem
		{
			public MenuItem(int groupId, int id, string title) { GroupId = groupId; ItemId = id; TitleFormatted = title; }
			public int GroupId { get; }
			public int ItemId { get; }
			public string TitleFormatted { get; private set; }
			public bool IsVisible { get; private set; } = true;
			public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
			/// <summary>
			/// The icon is ignored.
			/// </summary>
			public IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		private readonly Context _Context;
		public MenuInflater(Context context) { _Context = context; }
		public void Inflate(int menuRes, IMenu menu)
		{
			var resources = _Context.Resources;
			var idName = XName.Get("id", LayoutInflater.AndroidNamespace);
			foreach (var element in resources.LoadXml(menuRes).Root.Elements())
			{
				bool isGroup = element.Name.LocalName == "group";
				int groupId = isGroup && element.Attribute(idName) != null ? resources.IdOfReference((string)element.Attribute(idName)) : 0;
				// Reads only item and group elements at the top level: a submenu under an item and
				// attributes other than id and title, such as visible, icon or orderInCategory,
				// are ignored, and every order is 0.
				foreach (var item in isGroup ? element.Elements("item") : element.Name.LocalName == "item" ? new[] { element } : Enumerable.Empty<XElement>())
				{
					int id = resources.IdOfReference((string)item.Attribute(idName));
					string title = View.TextOf(_Context, new XmlAttributeSet(item), "title");
					menu.Add(groupId, id, 0, title);
				}
			}
		}
	}
}

namespace Android.Views.Animations
{
	/// <summary>Animations end at once: the start and end events run.</summary>
	public class Animation : Java.Lang.Object
	{
		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		/// <summary>
		/// Does nothing, so an end event already posted still runs.
		/// </summary>
		public void Cancel() { }
		internal void Run(View view)
		{
			AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
			// The end event is posted to the main looper, so it runs when that looper runs its
			// queue, not after any duration.
			view.Post(() =>
			{
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			});
		}
	}

	public static class AnimationUtils
	{
		/// <summary>
		/// The id is ignored: each loaded animation is a blank one that ends at once.
		/// </summary>
		public static Animation LoadAnimation(Context context, int id) => new Animation();
	}
}

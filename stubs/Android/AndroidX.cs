// Stand-in for the AndroidX libraries the app calls: AppCompat activities and alerts, fragments with
// their managers and transactions (run on the main looper, attached to their container views), dialog
// fragments, ContextCompat/ActivityCompat, and a RecyclerView that binds a view holder for every item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
		public static Android.Graphics.Color GetColor(Context context, int id) => context.GetColor(id);
		public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => context.GetColorStateList(id);
	}
}

namespace AndroidX.Core.App
{
	public static class ActivityCompat
	{
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
	}

	/// <summary>Remembers, in the app's preferences, that an activity was started by the launcher's main intent.</summary>
	public static class AppLaunchChecker
	{
		private const string Prefs = "android.support.AppLaunchChecker";
		private const string Key = "startedFromLauncher";

		public static bool HasStartedFromLauncher(Android.Content.Context context) => context.GetSharedPreferences(Prefs, Android.Content.FileCreationMode.Private).GetBoolean(Key, false);

		public static void OnActivityCreate(Activity activity)
		{
			var intent = activity.Intent;
			// Only the launcher category counts in this stub, while AndroidX also accepts the
			// leanback launcher category.
			if (intent.Action == Android.Content.Intent.ActionMain && intent.Categories.Contains(Android.Content.Intent.CategoryLauncher))
			{
				activity.GetSharedPreferences(Prefs, Android.Content.FileCreationMode.Private).Edit().PutBoolean(Key, true).Apply();
			}
		}
	}
}

namespace AndroidX.Core.App
{
	public static class NotificationCompat
	{
		public const int PriorityLow = -1;

		/// <summary>Builds a notification; notifications show nothing here.</summary>
		public class Builder : Java.Lang.Object
		{
			public Builder(Context context, string channelId) { }
			public Builder SetPriority(int priority) => this;
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetContentTitle(string title) => this;
			public Builder SetContentText(string text) => this;
			public Builder SetContentIntent(PendingIntent intent) => this;
			public Builder AddAction(int icon, string title, PendingIntent intent) => this;
			/// <summary>
			/// This stub ignores every argument, and Build gives an empty Notification, while
			/// NotificationCompat sets the icon, title, text, priority, intents and actions on the
			/// notification it builds.
			/// </summary>
			public Notification Build() => new Notification();
		}
	}
}

namespace AndroidX.AppCompat.App
{
	public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; } = new ActionBar();
		public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar { Title = toolbar?.Title };
	}

	public class ActionBar : Java.Lang.Object
	{
		/// <summary>
		/// These three setters do nothing in this stub, unlike AppCompat, where they change what
		/// the action bar displays.
		/// </summary>
		public void SetDisplayShowHomeEnabled(bool showHome) { }
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public string Title { get; set; }
	}

	public abstract class AppCompatDelegate : Java.Lang.Object
	{
	}

	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog(Context context) : base(context) { }
	}

	public class AlertDialog : AppCompatDialog
	{
		protected AlertDialog(Context context) : base(context) { }

		public string Message => Alert.Message;
		public Android.Widget.Button GetButton(int whichButton) => Alert.GetButton(whichButton);
		public Android.Widget.ListView ListView => Alert.ListView;

		public class Builder : AlertBuilder<Builder, AlertDialog>
		{
			public Builder(Context context) : base(context) { }
			/// <summary>
			/// This stub ignores the theme, while AppCompat applies it to the dialog.
			/// </summary>
			public Builder(Context context, int themeResId) : base(context) { }
			protected override AlertDialog NewDialog() => new AlertDialog(Context);
		}
	}
}

namespace AndroidX.Fragment.App
{
	public class FragmentActivity : Activity
	{
		public FragmentActivity()
		{
			SupportFragmentManager = new FragmentManager(this, null);
			LifecycleChanged += state => SupportFragmentManager.MoveTo(state);
		}

		public FragmentManager SupportFragmentManager { get; }

		/// <summary>The fragments with an options menu add their items after the activity's, and take the picks it leaves.</summary>
		internal override void CreateOptionsMenu(IMenu menu)
		{
			base.CreateOptionsMenu(menu);
			foreach (var fragment in SupportFragmentManager.MenuFragments) fragment.OnCreateOptionsMenu(menu, MenuInflater);
		}

		internal override bool OptionsItemSelected(IMenuItem item) => base.OptionsItemSelected(item) || SupportFragmentManager.MenuFragments.Any(f => f.OnOptionsItemSelected(item));
	}

	/// <summary>A fragment follows its manager's host: attached, created with its view in its container, started, resumed, and back down.</summary>
	public class Fragment : Java.Lang.Object
	{
		internal FragmentState State = FragmentState.Initial;

		public Fragment() { }
		public bool HasOptionsMenu { get; set; }
		protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

		public Bundle Arguments { get; set; }
		public string Tag { get; internal set; }
		internal int ContainerId { get; set; }
		public View View { get; private set; }
		public FragmentManager ParentFragmentManager { get; internal set; }
		public FragmentManager ChildFragmentManager => _ChildFragmentManager ??= new FragmentManager(null, this);
		private FragmentManager _ChildFragmentManager;
		public FragmentActivity Activity => ParentFragmentManager?.HostActivity;
		public Context Context => Activity;
		public Android.Content.Res.Resources Resources => RequireContext().Resources;
		public string GetText(int resId) => RequireContext().GetString(resId);
		public bool IsAdded => State >= FragmentState.Attached;
		public bool IsHidden { get; internal set; }
		public bool IsRemoving { get; internal set; }
		/// <summary>
		/// In this stub a fragment that was never added counts as detached, while in AndroidX
		/// IsDetached is true only after a transaction has detached the fragment.
		/// </summary>
		public bool IsDetached => State == FragmentState.Initial;

		public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
		public string GetString(int resId) => RequireContext().GetString(resId);
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) => RequireContext().GetString(resId, formatArgs);

		public virtual void OnAttach(Context context) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnLowMemory() { }

		/// <summary>Moves this fragment up or down its lifecycle to the given state.</summary>
		internal virtual void MoveTo(FragmentState target, ViewGroup container)
		{
			while (State < target)
			{
				switch (State)
				{
					case FragmentState.Initial:
						State = FragmentState.Attached;
						OnAttach(Context);
						break;
					case FragmentState.Attached:
						State = FragmentState.Created;
						OnCreate(null);
						CreateView(container);
						OnActivityCreated(null);
						_ChildFragmentManager?.MoveTo(FragmentState.Created);
						break;
					case FragmentState.Created:
						State = FragmentState.Started;
						OnStart();
						_ChildFragmentManager?.MoveTo(FragmentState.Started);
						break;
					case FragmentState.Started:
						State = FragmentState.Resumed;
						OnResume();
						_ChildFragmentManager?.MoveTo(FragmentState.Resumed);
						break;
				}
			}
			while (State > target)
			{
				switch (State)
				{
					case FragmentState.Resumed:
						_ChildFragmentManager?.MoveTo(FragmentState.Started);
						State = FragmentState.Started;
						OnPause();
						break;
					case FragmentState.Started:
						_ChildFragmentManager?.MoveTo(FragmentState.Created);
						State = FragmentState.Created;
						OnStop();
						break;
					case FragmentState.Created:
						_ChildFragmentManager?.MoveTo(FragmentState.Initial);
						State = FragmentState.Attached;
						DestroyView();
						OnDestroy();
						break;
					case FragmentState.Attached:
						State = FragmentState.Initial;
						OnDetach();
						break;
				}
			}
		}

		private protected virtual void CreateView(ViewGroup container)
		{
			View = OnCreateView(new LayoutInflater(Context), container, null);
			if (View == null) return;
			if (View.Parent == null) container?.AddView(View);
			if (IsHidden) View.Visibility = ViewStates.Gone;
			OnViewCreated(View, null);
		}

		private protected virtual void DestroyView()
		{
			if (View == null) return;
			OnDestroyView();
			(View.Parent as ViewGroup)?.RemoveView(View);
			View = null;
		}
	}

	internal enum FragmentState { Initial = 0, Attached = 1, Created = 2, Started = 3, Resumed = 4 }

	public class FragmentManager : Java.Lang.Object
	{
		private readonly List<Fragment> _Fragments = new List<Fragment>();
		private FragmentState _State;

		internal FragmentManager(FragmentActivity activity, Fragment parent)
		{
			_Activity = activity;
			ParentFragment = parent;
		}

		private readonly FragmentActivity _Activity;
		internal FragmentActivity HostActivity => _Activity ?? ParentFragment?.Activity;
		internal Fragment ParentFragment { get; }
		private FragmentState HostState => ParentFragment != null ? ParentFragment.State : _State;

		public IList<Fragment> Fragments => _Fragments.ToList();

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
		public Fragment FindFragmentByTag(string tag) => _Fragments.LastOrDefault(f => f.Tag == tag);
		internal List<Fragment> MenuFragments => _Fragments.Where(f => f.IsAdded && !f.IsHidden && f.HasOptionsMenu).ToList();

		internal void MoveTo(FragmentState state)
		{
			_State = state;
			foreach (var fragment in _Fragments.ToList()) fragment.MoveTo(state, Container(fragment));
		}

		private ViewGroup Container(Fragment fragment)
		{
			if (fragment.ContainerId == 0) return null;
			var root = ParentFragment != null ? ParentFragment.View : HostActivity?.ContentView;
			return root?.FindViewById(fragment.ContainerId) as ViewGroup
				?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + fragment.ContainerId.ToString("x") + " for fragment " + fragment.GetType().Name);
		}

		internal void AddFragment(Fragment fragment, int containerId, string tag)
		{
			if (_Fragments.Contains(fragment)) return;
			fragment.ContainerId = containerId;
			fragment.Tag = tag ?? fragment.Tag;
			fragment.ParentFragmentManager = this;
			fragment.IsRemoving = false;
			_Fragments.Add(fragment);
			fragment.MoveTo(HostState, Container(fragment));
		}

		internal void RemoveFragment(Fragment fragment)
		{
			if (!_Fragments.Remove(fragment)) return;
			fragment.IsRemoving = true;
			fragment.MoveTo(FragmentState.Initial, null);
		}
	}

	/// <summary>A set of fragment operations; committing runs them on the main looper.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		private readonly FragmentManager _Manager;
		private readonly List<Action> _Operations = new List<Action>();

		internal FragmentTransaction(FragmentManager manager) { _Manager = manager; }

		private FragmentTransaction Operation(Action run)
		{
			_Operations.Add(run);
			return this;
		}

		public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Operation(() => _Manager.AddFragment(fragment, containerViewId, tag));
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Operation(() =>
		{
			foreach (var old in _Manager.Fragments.Where(f => f.ContainerId == containerViewId && f != fragment)) _Manager.RemoveFragment(old);
			_Manager.AddFragment(fragment, containerViewId, tag);
		});
		public FragmentTransaction Remove(Fragment fragment) => Operation(() => _Manager.RemoveFragment(fragment));

		private void Run()
		{
			foreach (var operation in _Operations) operation();
		}

		public int Commit()
		{
			Looper.MainLooper.Post(Run, 0);
			// This stub always returns 0, while AndroidX returns the identifier of the back stack
			// entry, or a negative number when the transaction was not added to the back stack.
			return 0;
		}
	}

	/// <summary>A fragment shown as a dialog: its view goes into the dialog, which shows while the fragment is started.</summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
	{
		public const int StyleNoTitle = 1;

		private bool _Cancelable = true;

		public DialogFragment() { }
		protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Dialog Dialog { get; private set; }
		public bool ShowsDialog { get; set; } = true;
		public bool Cancelable { get => _Cancelable; set { _Cancelable = value; Dialog?.SetCancelable(value); } }
		public bool IsShowing => Dialog?.IsShowing == true;
		/// <summary>
		/// This stub ignores the style and theme, while AndroidX applies them to the dialog it
		/// creates.
		/// </summary>
		public void SetStyle(int style, int theme) { }

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext());
		public virtual void OnDismiss(IDialogInterface dialog) => Dismiss();
		public virtual void OnCancel(IDialogInterface dialog) { }

		public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
		public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

		public virtual void Dismiss()
		{
			if (ParentFragmentManager == null || IsRemoving) return;
			var manager = ParentFragmentManager;
			IsRemoving = true;
			Looper.MainLooper.Post(() => manager.RemoveFragment(this), 0);
		}

		internal override void MoveTo(FragmentState target, ViewGroup container)
		{
			base.MoveTo(target, container);
			if (Dialog == null) return;
			if (State >= FragmentState.Started && !Dialog.IsShowing) Dialog.Show();
			// Below started this stub dismisses the dialog, while AndroidX only hides it on stop
			// and shows it again on start.
			if (State < FragmentState.Started && Dialog.IsShowing)
			{
				Dialog.SetOnDismissListener(null);
				Dialog.Dismiss();
			}
		}

		private protected override void CreateView(ViewGroup container)
		{
			if (!ShowsDialog) { base.CreateView(container); return; }
			Dialog = OnCreateDialog(null);
			Dialog.SetCancelable(_Cancelable);
			Dialog.SetOnDismissListener(this);
			Dialog.SetOnCancelListener(this);
			base.CreateView(null);
			if (View != null) Dialog.SetContentView(View);
		}

		private protected override void DestroyView()
		{
			if (Dialog?.IsShowing == true)
			{
				Dialog.SetOnDismissListener(null);
				Dialog.Dismiss();
			}
			base.DestroyView();
			Dialog = null;
		}
	}
}

namespace AndroidX.Lifecycle
{
	public abstract class Lifecycle : Java.Lang.Object
	{
	}
}

namespace AndroidX.AppCompat.Widget
{
	public class PopupMenu : Android.Widget.PopupMenu
	{
		public PopupMenu(Context context, Android.Views.View anchor) : base(context, anchor) { }
	}

	public class SwitchCompat : Android.Widget.CompoundButton
	{
		public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// This stub drops defStyleAttr, while the real widget takes its default style from it.
		/// </summary>
		public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class Toolbar : ViewGroup
	{
		public class MenuItemClickEventArgs : EventArgs
		{
			public IMenuItem Item { get; }
		}

		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { Title = TextOf(context, attrs, "title"); }
		public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public string Title { get; set; }
		public IMenu Menu { get; } = new Android.Views.Menu();
		public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
		/// <summary>
		/// This stub does nothing here, while Toolbar sets its content insets.
		/// </summary>
		public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight) { }
		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
		internal Action NavigationClicked;
		/// <summary>The user taps the navigation button at the toolbar's start (the drawer toggle's).</summary>
		public void ClickNavigation() => NavigationClicked?.Invoke();
	}
}

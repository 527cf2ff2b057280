// Stand-in for Android.App: the application, activities with their lifecycle run by a small activity
// host on the main looper (StartActivity creates the named activity, or for an implicit intent the one
// whose intent filter takes it; Finish returns to the one below), options menus built and picked as the
// host does, services started in the process, dialogs that keep their views, and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	/// <summary>
	/// Imitates Android.App with an in-process activity host. ActivityThread keeps a back stack of
	/// (activity, caller, request code) entries and runs every lifecycle step by posting to the
	/// main looper, so StartActivity and Finish take effect only after the current message returns.
	/// Launch pauses the top activity, creates and resumes the new one, then stops the one below.
	/// Destroy takes an entry off the stack and, when it was on top, gives its result to the caller
	/// below before resuming it. Each service type has one instance, created on the first start or
	/// bind. Alert dialogs are built by replaying the builder's recorded steps on a new dialog.
	/// </summary>
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool Exported { get; set; }
		public bool HardwareAccelerated { get; set; }
		public bool ClearTaskOnLaunch { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool AllowBackup { get; set; }
		public bool HardwareAccelerated { get; set; }
		public bool Debuggable { get; set; }
		public bool LargeHeap { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Name { get; set; }
		public bool Exported { get; set; }
		public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Resource { get; set; }
		public string Value { get; set; }
	}

	public class Application : ContextWrapper
	{
		private static Application _Current;

		public Application() { _Current = this; }

		/// <summary>Posts to the main looper, as the UI thread's context does.</summary>
		public static System.Threading.SynchronizationContext SynchronizationContext { get; } = new MainLooperSynchronizationContext();

		private sealed class MainLooperSynchronizationContext : System.Threading.SynchronizationContext
		{
			public override void Post(System.Threading.SendOrPostCallback d, object state) => Looper.MainLooper.Post(() => d(state), 0);
		}
		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

		/// <summary>The running application's context.</summary>
		public static Context Context => _Current;
		public override Context ApplicationContext => this;
		public virtual void OnCreate() { }
		public virtual void OnLowMemory() { }
	}

	public class Activity : ContextThemeWrapper
	{
		private Intent _Intent;
		private readonly ViewGroup _Content;

		public Activity() : base(Application.Context, 0)
		{
			_Content = new Android.Widget.FrameLayout(this) { Id = global::Android.Resource.Id.Content };
			Window = new Window(this, _Content);
		}

		public Intent Intent { get => _Intent ?? new Intent(); set => _Intent = value; }
		public Application Application => (Application)Application.Context;
		public Window Window { get; }
		public IWindowManager WindowManager => new WindowManagerImpl();
		public LayoutInflater LayoutInflater => new LayoutInflater(this);
		public virtual MenuInflater MenuInflater => new MenuInflater(this);
		public bool IsFinishing { get; internal set; }
		public bool IsDestroyed { get; internal set; }
		public virtual string Title { get; set; }
		public void SetTitle(int titleId) => Title = GetString(titleId);
		/// <summary>Window features draw nothing here; the request is granted.</summary>
		public bool RequestWindowFeature(Android.Views.WindowFeatures featureId) => true;
		/// <summary>
		/// Always null in this stub, where Android returns the view that holds focus in the window.
		/// </summary>
		public View CurrentFocus => null;
		public bool HasWindowFocus { get; internal set; }
		/// <summary>The class name without the package, as the activity's own name.</summary>
		public string LocalClassName => GetType().Name;
		/// <summary>The activity that started this one for a result; null when it was started without one.</summary>
		public ComponentName CallingActivity => ActivityThread.CallerOf(this) is Activity caller ? new ComponentName(caller, caller.GetType()) : null;
		internal Result ResultCode { get; private set; } = Result.Canceled;
		internal Intent ResultData { get; private set; }
		internal ViewGroup ContentView => _Content;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		protected virtual void OnUserLeaveHint() { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
		public virtual void OnBackPressed() => Finish();
		public virtual void OnWindowFocusChanged(bool hasFocus) { }
		public virtual void OnLowMemory() { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		/// <summary>The options menu as the action bar shows it: built anew by OnCreateOptionsMenu with the activity's menu inflater.</summary>
		public IMenu OptionsMenu
		{
			get
			{
				var menu = new Menu();
				CreateOptionsMenu(menu);
				return menu;
			}
		}

		/// <summary>The user picks an item of the options menu: it goes to OnOptionsItemSelected.</summary>
		public bool PickOptionsItem(int itemId) => OptionsItemSelected(OptionsMenu.FindItem(itemId));

		internal virtual void CreateOptionsMenu(IMenu menu) => OnCreateOptionsMenu(menu);
		internal virtual bool OptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
		public virtual bool DispatchTouchEvent(MotionEvent ev) => false;

		/// <summary>A key goes to the activity's OnKeyDown.</summary>
		public virtual bool DispatchKeyEvent(KeyEvent e) => e.Action == KeyEventActions.Down && OnKeyDown(e.KeyCode, e);

		internal event Action<AndroidX.Fragment.App.FragmentState> LifecycleChanged;
		private enum Stage { Created, Started, Resumed, Paused, Stopped, Destroyed }
		private Stage _Stage = Stage.Created;

		internal void PerformCreate(Bundle state) { OnCreate(state); LifecycleChanged?.Invoke(AndroidX.Fragment.App.FragmentState.Created); OnPostCreate(state); }

		/// <summary>Brings the activity to resumed: restarted and started first where it was stopped.</summary>
		internal void PerformResume()
		{
			if (_Stage == Stage.Destroyed || _Stage == Stage.Resumed) return;
			if (_Stage == Stage.Stopped) OnRestart();
			if (_Stage == Stage.Created || _Stage == Stage.Stopped)
			{
				OnStart();
				LifecycleChanged?.Invoke(AndroidX.Fragment.App.FragmentState.Started);
			}
			_Stage = Stage.Resumed;
			OnResume();
			LifecycleChanged?.Invoke(AndroidX.Fragment.App.FragmentState.Resumed);
			OnPostResume();
			HasWindowFocus = true;
			OnWindowFocusChanged(true);
		}

		internal void PerformPause()
		{
			if (_Stage != Stage.Resumed) return;
			_Stage = Stage.Paused;
			HasWindowFocus = false;
			LifecycleChanged?.Invoke(AndroidX.Fragment.App.FragmentState.Started);
			OnPause();
		}

		internal void PerformStop()
		{
			PerformPause();
			if (_Stage != Stage.Paused && _Stage != Stage.Started) return;
			_Stage = Stage.Stopped;
			LifecycleChanged?.Invoke(AndroidX.Fragment.App.FragmentState.Created);
			OnStop();
		}

		internal void PerformDestroy()
		{
			PerformStop();
			if (_Stage == Stage.Destroyed) return;
			_Stage = Stage.Destroyed;
			IsDestroyed = true;
			LifecycleChanged?.Invoke(AndroidX.Fragment.App.FragmentState.Initial);
			OnDestroy();
		}

		internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

		public virtual void SetContentView(int layoutResID)
		{
			_Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, _Content, true);
		}

		public virtual void SetContentView(View view)
		{
			_Content.RemoveAllViews();
			_Content.AddView(view);
		}

		public virtual View FindViewById(int id) => _Content.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => _Content.FindViewById<T>(id);

		/// <summary>Runs the action now on the main thread, or posts it there from another thread.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread) action();
			else Looper.MainLooper.Post(action, 0);
		}

		public override void StartActivity(Intent intent) => ActivityThread.Start(intent, this, -1);
		public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.Start(intent, this, requestCode);

		public void SetResult(Result resultCode) { ResultCode = resultCode; ResultData = null; }
		public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
		public virtual void Finish() => ActivityThread.Finish(this);
		/// <summary>
		/// In this stub every permission is granted without a prompt, and the callback runs at once
		/// when called on the main thread. Android asks the user, who may deny, and calls back
		/// later.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode) => RunOnUiThread(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray()));
	}

	/// <summary>The activity host of the stand-in: a back stack of activities whose lifecycle runs on the main looper.</summary>
	public static class ActivityThread
	{
		private static readonly List<(Activity Activity, Activity Caller, int RequestCode)> _Stack = new List<(Activity, Activity, int)>();
		private static readonly Dictionary<Type, Service> _Services = new Dictionary<Type, Service>();

		/// <summary>The activities from the bottom of the back stack to the top.</summary>
		public static IReadOnlyList<Activity> Activities { get { lock (_Stack) return _Stack.Select(e => e.Activity).ToList(); } }
		public static Activity Top { get { lock (_Stack) return _Stack.Count == 0 ? null : _Stack[^1].Activity; } }

		/// <summary>Creates the application's activity named by the intent and runs it to resumed, on the main looper.</summary>
		/// <summary>
		/// An intent for another app (a web page, a document picker, the system settings) finds no
		/// activity here: it is logged, and a caller waiting for a result gets Canceled, as when the
		/// user backs out of it.
		/// </summary>
		public static void Start(Intent intent, Activity caller, int requestCode)
		{
			Type type = intent.Component?.Type ?? Resolve(intent);
			// Android throws ActivityNotFoundException when no activity resolves an intent. This
			// stub drops the start and only logs it.
			if (type == null)
			{
				Android.Util.Log.Info("ActivityThread", "No activity here for " + intent.Action + " " + intent.DataString);
				if (caller != null && requestCode >= 0) Looper.MainLooper.Post(() => caller.PerformActivityResult(requestCode, Result.Canceled, null), 0);
				return;
			}
			Looper.MainLooper.Post(() => Launch(type, intent, caller, requestCode), 0);
		}

		/// <summary>
		/// An implicit intent (a deep link, the sign-in page's callback) goes to the app's activity whose
		/// [IntentFilter] takes its action, its categories with Default (as for every activity start) and
		/// its data scheme; one with a type, or for another package, finds none.
		/// </summary>
		private static Type Resolve(Intent intent)
		{
			var resources = Android.Content.Res.Resources.App;
			if (intent.Action == null || intent.Type != null || intent.Package != null && intent.Package != resources.PackageName) return null;
			var categories = intent.Categories.Append(Intent.CategoryDefault).ToList();
			return resources.Assembly?.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
				&& t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)
					&& categories.All(c => f.Categories?.Contains(c) == true) && f.DataScheme == intent.Data?.Scheme));
		}

		private static void Launch(Type type, Intent intent, Activity caller, int requestCode)
		{
			var previous = Top;
			var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute));
			var mode = attribute?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
			bool clearTask = intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask);
			Activity existing;
			lock (_Stack) existing = _Stack.Select(e => e.Activity).LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
			if (!clearTask && existing != null && (existing == previous && mode == Android.Content.PM.LaunchMode.SingleTop || mode == Android.Content.PM.LaunchMode.SingleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop)))
			{
				List<Activity> above;
				lock (_Stack) above = _Stack.Select(e => e.Activity).SkipWhile(a => a != existing).Skip(1).ToList();
				above.Reverse();
				foreach (var activity in above) Destroy(activity, false);
				existing.PerformNewIntent(intent);
				existing.PerformResume();
				return;
			}

			var created = (Activity)Activator.CreateInstance(type);
			created.Intent = intent;
			previous?.PerformPause();
			lock (_Stack) _Stack.Add((created, caller, requestCode));
			created.PerformCreate(null);
			if (created.IsFinishing)
			{
				Destroy(created, true);
				return;
			}
			created.PerformResume();
			if (clearTask)
			{
				foreach (var activity in Activities.Where(a => a != created).Reverse()) Destroy(activity, false);
			}
			else if (previous != null)
			{
				previous.PerformStop();
				var previousAttribute = (ActivityAttribute)Attribute.GetCustomAttribute(previous.GetType(), typeof(ActivityAttribute));
				if (previousAttribute?.NoHistory == true) Destroy(previous, false);
			}
		}

		internal static Activity CallerOf(Activity activity)
		{
			lock (_Stack) return _Stack.Where(e => e.Activity == activity && e.RequestCode >= 0).Select(e => e.Caller).FirstOrDefault();
		}

		/// <summary>Finishes an activity (on the main looper); the one below it comes back with the result.</summary>
		internal static void Finish(Activity activity)
		{
			if (activity.IsFinishing) return;
			activity.IsFinishing = true;
			Looper.MainLooper.Post(() => Destroy(activity, true), 0);
		}

		private static void Destroy(Activity activity, bool resumeBelow)
		{
			(Activity Activity, Activity Caller, int RequestCode) entry;
			bool wasTop;
			lock (_Stack)
			{
				int index = _Stack.FindIndex(e => e.Activity == activity);
				if (index < 0) return;
				entry = _Stack[index];
				wasTop = index == _Stack.Count - 1;
				_Stack.RemoveAt(index);
			}
			activity.IsFinishing = true;
			activity.PerformPause();
			var below = Top;
			if (wasTop && resumeBelow && below != null)
			{
				if (entry.RequestCode >= 0 && entry.Caller == below) below.PerformActivityResult(entry.RequestCode, activity.ResultCode, activity.ResultData);
				below.PerformResume();
			}
			activity.PerformDestroy();
		}

		internal static ComponentName StartService(Intent intent, Context context)
		{
			Type type = intent.Component?.Type;
			if (type == null) return null;
			Looper.MainLooper.Post(() =>
			{
				Service service;
				bool created;
				lock (_Services)
				{
					created = !_Services.TryGetValue(type, out service);
					if (created) _Services[type] = service = (Service)Activator.CreateInstance(type);
				}
				if (created) service.OnCreate();
				// In this stub flags are always 0 and startId is always 1, where Android gives
				// each start a new startId.
				service.OnStartCommand(intent, 0, 1);
			}, 0);
			return intent.Component;
		}

		private static readonly Dictionary<IServiceConnection, (Type Type, ComponentName Name)> _Bindings = new Dictionary<IServiceConnection, (Type, ComponentName)>();

		/// <summary>Creates the service if needed and hands its binder to the connection, on the main looper.</summary>
		internal static bool BindService(Intent intent, IServiceConnection connection)
		{
			Type type = intent.Component?.Type;
			if (type == null) return false;
			Looper.MainLooper.Post(() =>
			{
				Service service;
				bool created;
				lock (_Services)
				{
					created = !_Services.TryGetValue(type, out service);
					if (created) _Services[type] = service = (Service)Activator.CreateInstance(type);
				}
				if (created) service.OnCreate();
				lock (_Bindings) _Bindings[connection] = (type, intent.Component);
				connection.OnServiceConnected(intent.Component, service.OnBind(intent));
			}, 0);
			return true;
		}

		internal static void UnbindService(IServiceConnection connection)
		{
			lock (_Bindings)
			{
				// Only the binding is forgotten: OnUnbind is never called and the service stays.
				// Android calls onUnbind when the last client leaves and destroys a bound service
				// that was not also started.
				if (!_Bindings.Remove(connection, out var binding)) throw new Java.Lang.IllegalArgumentException("Service not registered: " + connection);
			}
		}

		internal static bool StopService(Intent intent)
		{
			Type type = intent.Component?.Type;
			Service service;
			lock (_Services)
			{
				if (type == null || !_Services.Remove(type, out service)) return false;
			}
			Looper.MainLooper.Post(service.OnDestroy, 0);
			return true;
		}
	}

	public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }

	[Flags]
	public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

	public abstract class Service : ContextWrapper
	{
		protected Service() : base(Application.Context) { }
		public Application Application => (Application)Application.Context;
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy() { }
		public virtual void OnTaskRemoved(Intent rootIntent) { }
		public abstract IBinder OnBind(Intent intent);
		public virtual bool OnUnbind(Intent intent) => false;
		/// <summary>
		/// Shows no notification and does not mark the service foreground, where Android posts the
		/// notification.
		/// </summary>
		public void StartForeground(int id, Notification notification) { }
		public void StartForeground(int id, Notification notification, Android.Content.PM.ForegroundService type) { }
		public void StopForeground(bool removeNotification) { }
		/// <summary>
		/// This stub ignores startId and always stops the service, where Android stops it only when
		/// startId is the id of the latest start.
		/// </summary>
		public bool StopSelfResult(int startId) => ActivityThread.StopService(new Intent(this, GetType()));
	}

	/// <summary>A window that holds a content view; showing draws nothing.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		private readonly Android.Widget.FrameLayout _Content;
		private bool _Created;
		private bool _Hidden;

		public Dialog(Context context) : this(context, 0) { }
		public Dialog(Context context, int themeResId)
		{
			Context = context;
			_Content = new Android.Widget.FrameLayout(context);
			Window = new Window(context, _Content);
		}

		private static readonly List<Dialog> _Showing = new List<Dialog>();
		/// <summary>The dialogs on the screen, oldest first.</summary>
		public static IReadOnlyList<Dialog> Showing { get { lock (_Showing) return _Showing.ToList(); } }

		public Context Context { get; }
		public Window Window { get; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public LayoutInflater LayoutInflater => new LayoutInflater(Context);
		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;
		private IDialogInterfaceOnDismissListener _DismissListener;
		private IDialogInterfaceOnCancelListener _CancelListener;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }

		public void Create()
		{
			if (_Created) return;
			_Created = true;
			OnCreate(null);
		}

		public virtual void Show()
		{
			Create();
			if (IsShowing) return;
			IsShowing = true;
			lock (_Showing) _Showing.Add(this);
			if (_Hidden) { _Hidden = false; return; }
			OnStart();
			ShowEvent?.Invoke(this, EventArgs.Empty);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing && !_Hidden) return;
			IsShowing = false;
			_Hidden = false;
			lock (_Showing) _Showing.Remove(this);
			OnStop();
			DismissEvent?.Invoke(this, EventArgs.Empty);
			_DismissListener?.OnDismiss(this);
		}

		public virtual void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			_CancelListener?.OnCancel(this);
			Dismiss();
		}

		/// <summary>Takes the dialog off the screen without dismissing it; Show puts it back as it was.</summary>
		public void Hide()
		{
			if (!IsShowing) return;
			IsShowing = false;
			_Hidden = true;
			lock (_Showing) _Showing.Remove(this);
		}
		public void SetCancelable(bool flag) => Cancelable = flag;
		/// <summary>
		/// Ignored in this stub, where Android sets whether a touch outside the dialog cancels it.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetTitle(string title) => Title = title;
		public void SetTitle(int titleId) => Title = Context.GetString(titleId);
		public string Title { get; private set; }
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _DismissListener = listener;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _CancelListener = listener;

		public void SetContentView(int layoutResID)
		{
			_Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, _Content, true);
		}

		public void SetContentView(View view)
		{
			_Content.RemoveAllViews();
			_Content.AddView(view);
		}

		public View FindViewById(int id) => _Content.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => _Content.FindViewById<T>(id);
		internal AlertParts Alert => _Alert ??= new AlertParts(this);
		private AlertParts _Alert;
	}

	/// <summary>An alert with a title, a message or a view, and up to three buttons that run their handlers when clicked.</summary>
	public class AlertDialog : Dialog
	{
		protected AlertDialog(Context context) : base(context) { }

		public void SetMessage(string message) => Alert.Message = message;

		public class Builder : AlertBuilder<Builder, AlertDialog>
		{
			public Builder(Context context, int themeResId) : base(context) { }
			protected override AlertDialog NewDialog() => new AlertDialog(Context);
		}
	}

	/// <summary>The parts an alert keeps: message, buttons, items (shared by the platform's and AndroidX's alerts).</summary>
	public sealed class AlertParts
	{
		private readonly Dialog _Dialog;
		private readonly Dictionary<DialogButtonType, Android.Widget.Button> _Buttons = new Dictionary<DialogButtonType, Android.Widget.Button>();

		internal AlertParts(Dialog dialog) { _Dialog = dialog; }
		public string Message { get; set; }
		public Android.Widget.ListView ListView { get; private set; }
		public Android.Widget.Button GetButton(int whichButton) => _Buttons.TryGetValue((DialogButtonType)whichButton, out var button) ? button : null;

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var button = new Android.Widget.Button(_Dialog.Context) { Text = text };
			button.Click += (sender, e) =>
			{
				handler?.Invoke(_Dialog, new DialogClickEventArgs(whichButton));
				_Dialog.Dismiss();
			};
			_Buttons[(DialogButtonType)whichButton] = button;
		}

		/// <summary>A pick closes the dialog, unless it only checks one of single-choice items.</summary>
		public void SetItems(string[] items, EventHandler<DialogClickEventArgs> handler, bool dismiss = true)
		{
			var list = new Android.Widget.ListView(_Dialog.Context);
			list.Adapter = new Android.Widget.ArrayAdapter<string>(_Dialog.Context, 0, items);
			list.ItemClick += (sender, e) =>
			{
				handler?.Invoke(_Dialog, new DialogClickEventArgs(e.Position));
				if (dismiss) _Dialog.Dismiss();
			};
			ListView = list;
		}
	}

	/// <summary>The builder shared by the platform's and AndroidX's alerts.</summary>
	public abstract class AlertBuilder<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertBuilder<TBuilder, TDialog> where TDialog : Dialog
	{
		private readonly List<Action<TDialog>> _Steps = new List<Action<TDialog>>();

		protected AlertBuilder(Context context) { Context = context; }
		public Context Context { get; }
		protected abstract TDialog NewDialog();

		private TBuilder Step(Action<TDialog> step) { _Steps.Add(step); return (TBuilder)this; }
		public TBuilder SetTitle(string title) => Step(d => d.SetTitle(title));
		public TBuilder SetTitle(int titleId) => Step(d => d.SetTitle(titleId));
		public TBuilder SetMessage(string message) => Step(d => d.Alert.Message = message);
		public TBuilder SetMessage(int messageId) => Step(d => d.Alert.Message = Context.GetString(messageId));
		public TBuilder SetView(View view) => Step(d => d.SetContentView(view));
		public TBuilder SetView(int layoutResId) => Step(d => d.SetContentView(layoutResId));
		public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Alert.SetButton((int)DialogButtonType.Positive, text, handler));
		public TBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Context.GetString(textId), handler);
		public TBuilder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton(Context.GetString(textId), Listen(listener));
		public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Alert.SetButton((int)DialogButtonType.Negative, text, handler));
		public TBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Context.GetString(textId), handler);
		public TBuilder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton(Context.GetString(textId), Listen(listener));
		public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Alert.SetButton((int)DialogButtonType.Neutral, text, handler));
		public TBuilder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Context.GetString(textId), handler);
		/// <summary>
		/// checkedItem is ignored, so no item starts checked, where Android shows that item
		/// checked.
		/// </summary>
		public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Alert.SetItems(items, handler, false));
		public TBuilder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => Step(d => d.SetOnDismissListener(listener));

		private static EventHandler<DialogClickEventArgs> Listen(IDialogInterfaceOnClickListener listener) =>
			listener == null ? null : (sender, e) => listener.OnClick((IDialogInterface)sender, e.Which);

		public TDialog Create()
		{
			var dialog = NewDialog();
			foreach (var step in _Steps) step(dialog);
			return dialog;
		}

		public TDialog Show()
		{
			var dialog = Create();
			dialog.Show();
			return dialog;
		}
	}

	public class Notification : Java.Lang.Object
	{
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
		public string Id { get; }
		public string Name { get; }
		public string Description { get; set; }
	}

	public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

	/// <summary>Notifications show nothing here.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		public void CreateNotificationChannel(NotificationChannel channel) { }
		public void Notify(int id, Notification notification) { }
		public void Cancel(int id) { }
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 0x08000000, Immutable = 0x04000000, OneShot = 0x40000000, CancelCurrent = 0x10000000, Mutable = 0x02000000 }

	public class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Intent intent) { Intent = intent; }
		internal Intent Intent { get; }
		/// <summary>
		/// requestCode and flags are ignored and each call makes a new PendingIntent. Android uses
		/// them to match, update or cancel an existing one.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
	}
}

namespace Android
{
	/// <summary>The platform's own resource ids that the app names.</summary>
	public static class Resource
	{
		public static class Id
		{
			public const int Content = 0x01020002;
			public const int Home = 0x0102002c;
		}

		public static class String
		{
			public const int Cancel = 0x01040000;
			public const int Ok = 0x0104000a;
			public const int Yes = 0x01040013;
			public const int No = 0x01040009;
			public const int DialogAlertTitle = 0x01040014;
		}

		public static class Attribute
		{
			public const int ListDivider = 0x01010214;
		}
	}
}

namespace Android.OS
{
	public interface IBinder { }

	public class Binder : Java.Lang.Object, IBinder { }
}

// Stand-in for Google Play services tasks (Android.Gms.Tasks) and their awaiting (Android.Gms.Extensions),
// as the app awaits and listens to them. A task here wraps a .NET task; listeners run when it completes.
using System;
using System.Runtime.CompilerServices;

namespace Android.Gms.Tasks
{
	public interface IOnCompleteListener
	{
		void OnComplete(Task task);
	}

	public interface IOnFailureListener
	{
		void OnFailure(Java.Lang.Exception e);
	}

	public interface IOnCanceledListener
	{
		void OnCanceled();
	}

	/// <summary>A task of Play services: completes once, with a result, an exception or cancelled.</summary>
	public class Task : Java.Lang.Object
	{
		internal readonly System.Threading.Tasks.Task<Java.Lang.Object> Inner;

		internal Task(System.Threading.Tasks.Task<Java.Lang.Object> inner) { Inner = inner; }

		internal static Task FromResult(Java.Lang.Object result) => new Task(System.Threading.Tasks.Task.FromResult(result));

		internal static Task FromException(System.Exception e) => new Task(System.Threading.Tasks.Task.FromException<Java.Lang.Object>(e));

		public bool IsCanceled => Inner.IsCanceled;
		public bool IsSuccessful => Inner.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
		public Java.Lang.Object Result => IsSuccessful ? Inner.Result : throw new Java.Lang.IllegalStateException("Task is not yet complete or failed");

		public Java.Lang.Exception Exception
		{
			get
			{
				if (!Inner.IsFaulted) return null;
				var e = Inner.Exception.GetBaseException();
				return e as Java.Lang.Exception ?? new Java.Lang.Exception(e.Message, e);
			}
		}

		private Task Then(Action action)
		{
			Inner.ContinueWith(_ => action(), System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
			return this;
		}

		public Task AddOnCompleteListener(IOnCompleteListener listener) => Then(() => listener.OnComplete(this));
		public Task AddOnFailureListener(IOnFailureListener listener) => Then(() => { if (Inner.IsFaulted) listener.OnFailure(Exception); });
		public Task AddOnCanceledListener(IOnCanceledListener listener) => Then(() => { if (IsCanceled) listener.OnCanceled(); });
	}
}

namespace Android.Gms.Extensions
{
	public static class TasksExtensions
	{
		/// <summary>Awaiting a task gives its result, or throws its exception.</summary>
		public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
	}
}

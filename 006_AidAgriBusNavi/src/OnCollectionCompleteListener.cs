/*
 * Bridges Firestore task callbacks into .NET tasks and crash reporting. The collection listener
 * completes its TaskCompletionSource with the converted documents on success and with null in
 * every other case, and it reports unexpected errors with path, user and session context. The
 * failure and cancel listeners only report. The delete listener completes with whether the task
 * succeeded.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Android.Util;
using Aid.AgriBusConnect;
using Firebase.Auth;
using Firebase.Firestore;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
	public class OnCollectionCompleteListener<T> : Java.Lang.Object, IOnCompleteListener
		where T : IIdentifiable
	{
		/// <summary>
		/// Completed with TrySetResult, so a second completion is ignored rather than throwing.
		/// </summary>
		private TaskCompletionSource<IList<T>> TaskCompletionSource;
		string Path;

		public OnCollectionCompleteListener(TaskCompletionSource<IList<T>> taskCompletionSource, string path)
		{
			this.TaskCompletionSource = taskCompletionSource;
			this.Path = path;
		}

		public void OnComplete(Android.Gms.Tasks.Task task)
		{
			if (task.IsSuccessful)
			{
				if (task.Result is QuerySnapshot querySnapshot)
				{
					// A document that fails to convert comes back as a default item, since Convert
					// catches the exception for each document.
					TaskCompletionSource.TrySetResult(querySnapshot.Convert<T>());
					return;
				}
			}
			else
			{
				if (task.Exception != null)
				{
					// A cache miss resolves to null and is not reported as an error.
					if (task.Exception.Message.Contains("Failed to get document from cache"))
					{
						TaskCompletionSource.TrySetResult(null);
						return;
					}
					Console.WriteLine("____OnCollectionCompleteListener_Task.IsNotSuccess " + task.Exception.ToString());
					// Missing values are sent as the string null, or 0 for the session count, so
					// every property key is always present.
					Crashes.TrackError(task.Exception, new Dictionary<string, string>{
						{ "Path:", Path == null ? "null" : Path},
						{ "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername == null? "null" :  AgriBusNaviService.Instance.ConnectSession.CurrentUsername},
						{ "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid == null ? "null" :
															Firebase.Auth.FirebaseAuth.Instance.CurrentUser.Uid},
						{ "FirestoreService.CurrentSessionId",  AgriBusNaviService.Instance.FirestoreService?.CurrentSessionId == null ? "null" :
															AgriBusNaviService.Instance.FirestoreService.CurrentSessionId},
						{ "FirestoreService.SessionIds_Count",  AgriBusNaviService.Instance.FirestoreService?.SessionIds?.Count == null ? "0" :
															AgriBusNaviService.Instance.FirestoreService.SessionIds.Count.ToString()},

					});
				}
			}
			// Reached on success with a result that is not a QuerySnapshot, on failure with no
			// exception, and after a reported error; in each case awaiting callers get null.
			TaskCompletionSource.TrySetResult(null);
		}
	}
	public class OnCollectionFailureListener<T> : Java.Lang.Object, IOnFailureListener
		where T : IIdentifiable
	{
		/// <summary>
		/// This listener holds no TaskCompletionSource, so it completes no task.
		/// </summary>
		public void OnFailure(Java.Lang.Exception e)
		{
			Log.Debug("____OnFailure", e?.Message == null ? "exception null" : e.Message);
			Crashes.TrackError(e, new Dictionary<string, string>{
						{ "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername == null? "null" :  AgriBusNaviService.Instance.ConnectSession.CurrentUsername},
						{ "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid == null ? "null" :
															Firebase.Auth.FirebaseAuth.Instance.CurrentUser.Uid},

					});
		}
	}
	public class OnCollectionCanceledListener<T> : Java.Lang.Object, IOnCanceledListener
		where T : IIdentifiable
	{
		public void OnCanceled()
		{
			// Cancellation is reported as a TaskCanceledException that carries the user
			// identifiers.
			Crashes.TrackError(new TaskCanceledException("QueryCanceled"), new Dictionary<string, string>{
						{ "ConnectUsername:", AgriBusNaviService.Instance.ConnectSession?.CurrentUsername == null? "null" :  AgriBusNaviService.Instance.ConnectSession.CurrentUsername},
						{ "FirebaseAuth.Uid", Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid == null ? "null" :
															Firebase.Auth.FirebaseAuth.Instance.CurrentUser.Uid},

					});
		}
	}

	public class OnDeleteCompleteListener : Java.Lang.Object, IOnCompleteListener
	{
		private TaskCompletionSource<bool> TaskCompletionSource;

		public OnDeleteCompleteListener(TaskCompletionSource<bool> taskCompletionSource)
		{
			this.TaskCompletionSource = taskCompletionSource;
		}

		public void OnComplete(Android.Gms.Tasks.Task task)
		{
			// A failure yields false rather than a faulted task.
			TaskCompletionSource.TrySetResult(task.IsSuccessful);
		}
	}
}

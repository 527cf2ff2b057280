// Stand-in for Firebase Authentication (Firebase.Auth): signs in with a custom token that the account server issued
// (the server enters each one with its user in CustomTokens); any other token is refused. The signed-in user stays
// until sign-out, across starts of the app (kept in the app's data folder); state listeners hear it on the main looper, and ID
// tokens last an hour.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Android.Gms.Tasks;

namespace Firebase.Auth
{
	public class FirebaseAuth : Java.Lang.Object
	{
		public interface IAuthStateListener
		{
			void OnAuthStateChanged(FirebaseAuth auth);
		}

		private readonly List<IAuthStateListener> Listeners = new List<IAuthStateListener>();

		public static FirebaseAuth Instance { get; } = new FirebaseAuth();

		/// <summary>The custom tokens issued so far, each with the user id it signs in.</summary>
		public static ConcurrentDictionary<string, string> CustomTokens { get; } = new ConcurrentDictionary<string, string>();

		private static string UserFile => Path.Combine(Android.Content.Context.DataRoot, "firebase_auth_user");

		private FirebaseAuth()
		{
			if (File.Exists(UserFile)) CurrentUser = new FirebaseUser(File.ReadAllText(UserFile));
		}

		public FirebaseUser CurrentUser { get; private set; }

		public Task SignInWithCustomToken(string token)
		{
			if (token == null || !CustomTokens.TryGetValue(token, out var uid))
			{
				return Task.FromException(new Java.Lang.IllegalArgumentException("The custom token format is incorrect."));
			}
			CurrentUser = new FirebaseUser(uid);
			Directory.CreateDirectory(Android.Content.Context.DataRoot);
			File.WriteAllText(UserFile, uid);
			Notify();
			return Task.FromResult(CurrentUser);
		}

		public void SignOut()
		{
			CurrentUser = null;
			File.Delete(UserFile);
			Notify();
		}

		/// <summary>The listener hears the current state, then every sign-in and sign-out, on the main looper as on the UI thread.</summary>
		public void AddAuthStateListener(IAuthStateListener listener)
		{
			lock (Listeners) Listeners.Add(listener);
			new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => listener.OnAuthStateChanged(this));
		}

		public void RemoveAuthStateListener(IAuthStateListener listener)
		{
			lock (Listeners) Listeners.Remove(listener);
		}

		private void Notify()
		{
			IAuthStateListener[] listeners;
			lock (Listeners) listeners = Listeners.ToArray();
			foreach (var listener in listeners) new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => listener.OnAuthStateChanged(this));
		}
	}

	public class FirebaseUser : Java.Lang.Object
	{
		private GetTokenResult Token;

		internal FirebaseUser(string uid) { Uid = uid; }

		public string Uid { get; }

		/// <summary>A new token when forced or when the last one has expired, else the last one.</summary>
		public Task GetIdToken(bool forceRefresh)
		{
			var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (forceRefresh || Token == null || Token.ExpirationTimestamp <= now)
			{
				Token = new GetTokenResult(now + 3600);
			}
			return Task.FromResult(Token);
		}
	}

	public class GetTokenResult : Java.Lang.Object
	{
		internal GetTokenResult(long expirationTimestamp) { ExpirationTimestamp = expirationTimestamp; }

		/// <summary>Seconds since the Unix epoch.</summary>
		public long ExpirationTimestamp { get; }
	}
}

/*
 * Implements the Android account authenticator behind the "AgriBus-Web" account type, which
 * SignInActivity queries through AccountManager. Only token requests do any checking: the calling
 * package's signature is compared with this app's, and the result decides which bundle comes back.
 * Adding an account returns null, removal is left to the base class, and the other operations
 * throw NotSupportedException. The context from the constructor is kept only so GetAuthToken can
 * reach the PackageManager and this app's package name.
 */
using Android.Accounts;
using Android.OS;
using System;

namespace Aid.AgriBusNavi
{
    public class AidAuthenticator : AbstractAccountAuthenticator
    {
        private Android.Content.Context Context;
        public const string AuthTokenType = "Aid.AgriBusConnect.UserAndTokenInfo";
        /// <summary>
        /// Account type passed to AccountManager.GetAccountsByType in SignInActivity, so both sides
        /// must use this exact string.
        /// </summary>
        public const string AccountType = "AgriBus-Web";

        public AidAuthenticator(Android.Content.Context context) : base(context)
        {
            this.Context = context;
        }

        public override Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options)
        {
            return null;
        }

        public override Bundle GetAccountRemovalAllowed(AccountAuthenticatorResponse response, Account account)
        {
            return base.GetAccountRemovalAllowed(response, account);
        }

        public override Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options)
        {
            var packageManager = Context.PackageManager;
            // The caller's package name comes from the options bundle under the
            // "androidPackageName" key, and it is compared against this app's own package.
            var callerPackageName = options.GetString("androidPackageName");

            // CheckSignatures returns 0 for a match and negative values for a mismatch or unknown
            // package, so this test passes for non-negative results, which include a match.
            if (packageManager.CheckSignatures(Context.PackageName, callerPackageName) >= 0)
            {
                Android.OS.Bundle bundle = new Android.OS.Bundle();
                // The returned bundle holds the auth-token key with a null value, so even a
                // permitted caller receives no token string.
                bundle.PutString(Android.Accounts.AccountManager.KeyAuthtoken, null);
                return bundle;
            }
            return Android.OS.Bundle.Empty;
        }

        public override Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options)
        {
            throw new NotSupportedException();
        }

        public override Bundle EditProperties(AccountAuthenticatorResponse response, string accountType)
        {
            throw new NotSupportedException();
        }

        public override string GetAuthTokenLabel(string authTokenType)
        {
            throw new NotSupportedException();
        }

        public override Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features)
        {
            throw new NotSupportedException();
        }

        public override Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options)
        {
            throw new NotSupportedException();
        }
    }
}

// Stand-in for Microsoft.Maui.Authentication's WebAuthenticatorCallbackActivity (the served Essentials only
// throws on net10.0): the activity the web authenticator's callback URI opens. WebAuthenticator here reads the
// callback from the redirects itself, so the activity only runs its lifecycle.
namespace Microsoft.Maui.Authentication
{
	public class WebAuthenticatorCallbackActivity : Android.App.Activity
	{
	}
}

using Aid.AgriBusConnect;
using Aid.AgriBusConnect.DialogController;
using Aid.AgriBusNavi;
using AgriBusConnect.Stubs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Xunit;

namespace AgriBusNavi.Tests
{
    /// <summary>The account dialogs and screens on the host stand-in, against the loopback account server.</summary>
    [Collection("CloudAccount")]
    public class AccountScreensTests : IDisposable
    {
        private class HostActivity : AppCompatActivity
        {
        }

        private readonly AccountServer Server = new AccountServer().Start();
        private readonly ConnectSession Session;

        public AccountScreensTests()
        {
            ManagerClient.RegionUrl = Server.BaseUrl + "region";
            Session = new ConnectSession(new Android.App.Application());
            Session.ManagerClient.BaseUrl = Server.BaseUrl;
            Session.SignOut();
        }

        public void Dispose()
        {
            Session.SignOut();
            Server.Dispose();
        }

        private static void OnMain(System.Action action) => Looper.MainLooper.RunAndWait(action);

        private static HostActivity StartHost()
        {
            Application.Context.StartActivity(new Intent(Application.Context, typeof(HostActivity)));
            HostActivity host = null;
            OnMain(() => host = (HostActivity)ActivityThread.Top);
            return host;
        }

        /// <summary>Types into the dialog's fields and clicks its button, then waits for the session's answer.</summary>
        private static void Submit(ConnectDialogController controller, ManualResetEventSlim answered, int buttonId, params (int Id, string Text)[] fields)
        {
            OnMain(() =>
            {
                controller.Show();
                foreach (var field in fields)
                {
                    controller.Dialog.FindViewById<EditText>(field.Id).Text = field.Text;
                }
                controller.Dialog.FindViewById<Button>(buttonId).PerformClick();
            });
            Assert.True(answered.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void PasswordResetChangeAndRemovalRequestFromTheirDialogs()
        {
            var account = Server.AddAccount("farmer@field.example", "right-pass");
            var host = StartHost();

            var reset = new ManualResetEventSlim();
            Session.OnResetPasswordSuccess += (s, e) => reset.Set();
            ResetPasswordDialogController resetDialog = null;
            OnMain(() => resetDialog = new ResetPasswordDialogController(host, Session));
            Submit(resetDialog, reset, Resource.Id.ResetPasswordButton, (Resource.Id.EmailEditText, "farmer@field.example"));
            Assert.Contains(Server.SentMails, m => m.To == "farmer@field.example");

            Session.SignIn("farmer@field.example", account.Password);
            var changed = new ManualResetEventSlim();
            ApiError refused = null;
            Session.OnChangePasswordSucceess += (s, e) => changed.Set();
            Session.OnChangePasswordFailed += (s, e) => { refused = e.ApiError; changed.Set(); };
            ChangePasswordDialogController changeDialog = null;
            OnMain(() => changeDialog = new ChangePasswordDialogController(host, Session));
            Submit(changeDialog, changed, Resource.Id.ChangePasswordButton, (Resource.Id.CurrentPasswordEditText, "not-the-password"), (Resource.Id.NewPasswordEditText, "new-pass-1"));
            Assert.Equal("NotAuthorizedException", refused.Code);
            var current = account.Password;
            changed.Reset();
            refused = null;
            Submit(changeDialog, changed, Resource.Id.ChangePasswordButton, (Resource.Id.CurrentPasswordEditText, current), (Resource.Id.NewPasswordEditText, "new-pass-1"));
            Assert.Null(refused);
            Assert.Equal("new-pass-1", account.Password);

            var quit = new ManualResetEventSlim();
            Session.OnInquireQuitSuccess += (s, e) => quit.Set();
            RemoveAccountDialogController removeDialog = null;
            OnMain(() => removeDialog = new RemoveAccountDialogController(host, Session));
            Submit(removeDialog, quit, Resource.Id.RemoveAccountButton);
            Assert.True(account.RemovalRequested);
        }
    }
}

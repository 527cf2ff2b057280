/*
 * Settings screen that reads and writes the navigation settings held by the application's
 * NaviService. OnCreate inflates the layout and sets up the toolbar. It wires each row's click to
 * open another activity, a browser page or a dialog, and seeds the switches and the unit label
 * from BasicSettings; switch changes write straight back to BasicSettings. Dialogs are built with
 * AlertDialog.Builder and shown through RunOnUiThread, and their OK handlers do the actual work.
 * That work is restoring hidden cards, signing out and wiping settings and device accounts, or
 * storing the chosen unit and sending it in the background when online. Outgoing intents are
 * started only when ResolveActivity finds an activity to handle them.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AppCenter.Crashes;

using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Aid.AgriBusConnect;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// SingleTask keeps at most one instance of this activity in its task. Listing KeyboardHidden
    /// in ConfigurationChanges means that change is delivered to the running activity instead of
    /// recreating it.
    /// </summary>
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", Theme = "@style/Aid.Theme.Home", LaunchMode = LaunchMode.SingleTask, HardwareAccelerated = true, ConfigurationChanges = ConfigChanges.KeyboardHidden)]
    public class SettingsActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the cast Application object. It is set early in OnCreate, before any click handler
        /// or helper can read it.
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivitySettings);

            NaviApplication = (AgriBusNaviApplication)Application;

            // Set toolbar.
            var toolbar = FindViewById<Toolbar>(Resource.Id.settings_toolbar);
            // Zero insets remove the toolbar's default start padding. The title and home icon are
            // also hidden below, so the layout supplies all of the toolbar's visible content.
            toolbar.SetContentInsetsAbsolute(0, 0);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);

            // Set button listeners.
            FindViewById(Resource.Id.settings_layout_about_this_software).Click += (sender, e) =>
            {
                StartAboutThisSoftwareActivity();
            };

            FindViewById(Resource.Id.settings_layout_open_terms_of_service).Click += (sender, e) =>
            {
                // The int is passed to WebViewActivity as the "openpagetype" extra. The terms and
                // privacy rows differ only in this value.
                StartWebViewActivity(4);
            };

            FindViewById(Resource.Id.settings_layout_open_privacy_policy).Click += (sender, e) =>
            {
                StartWebViewActivity(5);
            };

            // Set Allow fullscreen.
            var allowFullScreen = NaviApplication.NaviService.NaviSettings.BasicSettings.AllowFullScreen;

            var allowFullScreenSwitch = FindViewById<SwitchCompat>(Resource.Id.settings_allow_fullscreen_switch);
            // Checked is set before CheckedChange is attached, so seeding the switch does not fire
            // the handler or write the setting back.
            allowFullScreenSwitch.Checked = allowFullScreen;
            allowFullScreenSwitch.CheckedChange += (sender, e) =>
            {
                // The setting is written only when it differs from the switch, so a change that
                // lands on the stored value leaves the setter untouched.
                if (NaviApplication.NaviService.NaviSettings.BasicSettings.AllowFullScreen != allowFullScreenSwitch.Checked)
                {
                    NaviApplication.NaviService.NaviSettings.BasicSettings.AllowFullScreen = allowFullScreenSwitch.Checked;
                }
            };

            FindViewById<TextView>(Resource.Id.settings_allow_fullscreen_text).Click += (sender, e) =>
            {
                // Tapping the label flips the switch. That fires CheckedChange, which stores the
                // new value, so label and switch save through one path.
                allowFullScreenSwitch.Checked = !allowFullScreenSwitch.Checked;
            };

            // Help Us Do Better
            FindViewById(Resource.Id.settings_layout_write_app_review).Click += (sender, e) =>
            {
                WriteAppReview();
            };

            FindViewById(Resource.Id.btn_settings_reset_home).Click += (sender, e) =>
            {
                ShowHomeResetDialog();
            };

            FindViewById(Resource.Id.btn_settings_reset_factory).Click += (sender, e) =>
            {
                ShowFactoryResetDialog();
            };

            FindViewById(Resource.Id.layout_settings_help_eng).Click += (sender, e) =>
            {
                GoToAgriBusHelpCenter();
            };

            FindViewById(Resource.Id.layout_settings_help_new_request).Click += (sender, e) =>
            {
                GoToAgriBusHelpCenterNewRequest();
            };

            // The unit label is filled here at creation. It is refreshed again on row click before
            // the dialog opens, and after OK in the dialog.
            ApplyUnitValue();

            FindViewById(Resource.Id.layout_settings_unit).Click += (sender, e) =>
            {
                // If any link in the settings chain is null, the click does nothing, so the dialog
                // never opens without settings to read.
                if (NaviApplication.NaviService != null && NaviApplication.NaviService.NaviSettings != null && NaviApplication.NaviService.NaviSettings.BasicSettings != null)
                {
                    ApplyUnitValue();
                    ShowSetUnitDialog();
                }
            };

            // Advanced
            ApplyAndroidGameViewUpdateRateValue();

            var androidGameViewSwitch = FindViewById<SwitchCompat>(Resource.Id.settings_btn_android_game_view_update_high_rate);
            androidGameViewSwitch.CheckedChange += (sender, e) =>
            {
                if (NaviApplication.NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate != androidGameViewSwitch.Checked)
                {
                    NaviApplication.NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate = androidGameViewSwitch.Checked;
                }
            };

            FindViewById<TextView>(Resource.Id.settings_android_game_view_update_high_rate).Click += (sender, e) =>
            {
                androidGameViewSwitch.Checked = !androidGameViewSwitch.Checked;
            };

            var sessionIdsTextView = FindViewById<TextView>(Resource.Id.settings_session_ids);
            // Only the part before the first underscore is shown. If the service, the Firestore
            // service or the ID is null, the null-conditional chain yields null and the text reads
            // "Session ID: " with nothing after it.
            var currentSessionId = NaviApplication.NaviService?.FirestoreService?.CurrentSessionId?.Split("_")[0];
            sessionIdsTextView.Text = $"Session ID: {currentSessionId}";
            // Tapping the session line shows every session ID the account manager has recorded,
            // not just the current one.
            sessionIdsTextView.Click += (sender, e) =>
            {
                ShowSessionIdsDialog();
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home item finishes the activity with an Ok result. The base handler still runs,
            // and its return value is passed on.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                GoBackToHomeActivity();
            }

            return base.OnOptionsItemSelected(item);
        }

        private void GoBackToHomeActivity()
        {
            // Result.Ok lets an activity that started this one for a result tell a normal return
            // apart from a back-out.
            SetResult(Result.Ok);
            Finish();
        }

        private void StartWebViewActivity(int openPageType)
        {
            var intent = new Intent(this, typeof(WebViewActivity));
            intent.PutExtra("openpagetype", openPageType);

            // ResolveActivity returns null when no installed activity can handle the intent. In
            // that case the tap silently does nothing instead of throwing
            // ActivityNotFoundException.
            if (intent.ResolveActivity(PackageManager) != null)
            {
                StartActivity(intent);
            }
        }

        private void StartAboutThisSoftwareActivity()
        {
            var intent = new Intent(this, typeof(AboutThisSoftwareActivity));

            if (intent.ResolveActivity(PackageManager) != null)
            {
                StartActivity(intent);
            }
        }

        private void WriteAppReview()
        {
            var appPackageName = Application.PackageName;
            // The store details link is built from this app's package name, so it points at
            // whichever package the build installs as.
            var uri = Android.Net.Uri.Parse($"https://play.google.com/store/apps/details?id={appPackageName}");
            var intent = new Intent(Intent.ActionView, uri);

            if (intent.ResolveActivity(PackageManager) != null)
            {
                StartActivity(intent);
            }
        }

        private void GoToAgriBusHelpCenter()
        {
            var uri = Android.Net.Uri.Parse("https://support.farmnav.example/");
            var intent = new Intent(Intent.ActionView, uri);

            if (intent.ResolveActivity(PackageManager) != null)
            {
                StartActivity(intent);
            }
        }

        private void GoToAgriBusHelpCenterNewRequest()
        {
            var uri = Android.Net.Uri.Parse("https://support.farmnav.example/hc/requests/new");
            var intent = new Intent(Intent.ActionView, uri);

            if (intent.ResolveActivity(PackageManager) != null)
            {
                StartActivity(intent);
            }
        }

        private void ShowHomeResetDialog()
        {
            var dialogBuilder = new AlertDialog.Builder(this);
            dialogBuilder.SetMessage(GetString(Resource.String.settings_home_reset_desc));
            // OK clears both hide flags so the how-to and tutorial cards appear again. Cancel
            // leaves them as they are.
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (object sender, DialogClickEventArgs e) =>
            {
                // Reset campaign.
                NaviApplication.CampaignController.SetHideHowToCard(false);
                NaviApplication.CampaignController.SetHideTutorialCard(false);
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (object sender, DialogClickEventArgs e) =>
            {
                // Do nothing.
            });

            // RunOnUiThread runs the action at once when already on the UI thread, which is the
            // case when called from these click handlers.
            RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
            });
        }

        private void ShowFactoryResetDialog()
        {
            var dialogBuilder = new AlertDialog.Builder(this);
            dialogBuilder.SetMessage(GetString(Resource.String.settings_factory_reset_desc));
            // The factory reset runs in a fixed order: delete the file, restore the cards, sign
            // out, reset settings, then remove accounts. A failing delete is reported through
            // Crashes.TrackError, and the remaining steps still run.
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (object sender, DialogClickEventArgs e) =>
            {
                // Delete iap.crp file immediately.
                try
                {
                    DeleteFile("iap.crp");
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                // Reset campaign.
                NaviApplication.CampaignController.SetHideHowToCard(false);
                NaviApplication.CampaignController.SetHideTutorialCard(false);

                // Sign out if you are signed in.
                if (NaviApplication.NaviService.ConnectSession.IsSignedIn)
                {
                    NaviApplication.NaviService.ConnectSession.SignOut();
                }

                // Reset settings of firestore.
                NaviApplication.NaviService.NaviSettings.ResetInitSettings();

                // Remove the accounts of this type from the device.
                var manager = Android.Accounts.AccountManager.Get(this);
                // Every account of this type on the device is removed. When none exist, nothing
                // happens.
                var accounts = manager.GetAccountsByType("AgriBus-Web");
                if (accounts.Length > 0)
                {
                    foreach (var account in accounts)
                    {
                        manager.RemoveAccountExplicitly(account);
                    }
                }
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (object sender, DialogClickEventArgs e) =>
            {
                // Do nothing.
            });

            RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
            });
        }

        private void ShowSetUnitDialog()
        {
            string[] choices = new string[] { GetString(Resource.String.settings_unit_metric), GetString(Resource.String.settings_unit_imperial) };
            // The dialog index maps to choices as 0 Metric and 1 Imperial. Any stored value other
            // than Imperial preselects Metric, matching the label's fallback.
            var selected = NaviApplication.NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Imperial ? 1 : 0;

            var dialogBuilder = new AlertDialog.Builder(this);
            dialogBuilder.SetTitle(GetString(Resource.String.settings_unit_desc));
            dialogBuilder.SetSingleChoiceItems(choices, selected, (object sender, DialogClickEventArgs e) =>
            {
                // Tapping an item only records its index in the captured local. Nothing is stored
                // until OK, and Cancel discards the choice.
                selected = e.Which;
            });
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (object sender, DialogClickEventArgs e) =>
            {
                // The unit is stored locally first. When the session is online, the unit's int
                // value is sent on a pool thread that is not awaited, so the dialog closes without
                // waiting for the save.
                NaviApplication.NaviService.NaviSettings.BasicSettings.Unit = selected == 0 ? AgriBusNaviFirestoreSettings.UnitEnum.Metric : AgriBusNaviFirestoreSettings.UnitEnum.Imperial;

                if (NaviApplication.NaviService.ConnectSession.NetworkStatus == NetworkStatusEnum.Online)
                {
                    _ = Task.Run(() =>
                    {
                        NaviApplication.NaviService.ConnectSession.SaveSystemOfUnits((int)NaviApplication.NaviService.NaviSettings.BasicSettings.Unit);
                    });
                }

                // Refreshes the label straight away from the value just stored, so it reflects the
                // choice even while the online save is still running.
                ApplyUnitValue();
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (object sender, DialogClickEventArgs e) =>
            {
                // Do nothing.
            });

            RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
            });
        }

        private void ShowSessionIdsDialog()
        {
            var sessionIds = NaviApplication.NaviService.AccountManager.GetCreatedSessionIdsSoFar();

            var dialogBuilder = new AlertDialog.Builder(this);
            // A null list of session IDs shows an empty message instead of passing null to the
            // builder.
            dialogBuilder.SetMessage(sessionIds ?? string.Empty);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (object sender, DialogClickEventArgs e) =>
            {
                // Do nothing.
            });

            RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
            });
        }

        private void ApplyUnitValue()
        {
            var unitValue = FindViewById<TextView>(Resource.Id.settings_unit_value);

            // A null NaviSettings or BasicSettings makes the switch value null, which falls to the
            // default and shows Metric. Any unlisted unit also shows Metric.
            switch (NaviApplication.NaviService.NaviSettings?.BasicSettings?.Unit)
            {
                case AgriBusNaviFirestoreSettings.UnitEnum.Metric:
                    unitValue.Text = GetString(Resource.String.settings_unit_metric);
                    break;
                case AgriBusNaviFirestoreSettings.UnitEnum.Imperial:
                    unitValue.Text = GetString(Resource.String.settings_unit_imperial);
                    break;
                default:
                    unitValue.Text = GetString(Resource.String.settings_unit_metric);
                    break;
            }
        }

        private void ApplyAndroidGameViewUpdateRateValue()
        {
            var androidGameViewSwitch = FindViewById<SwitchCompat>(Resource.Id.settings_btn_android_game_view_update_high_rate);
            // If any link in the chain is null, the switch keeps its layout default and is not
            // updated.
            if (NaviApplication.NaviService != null && NaviApplication.NaviService.NaviSettings != null && NaviApplication.NaviService.NaviSettings.BasicSettings != null)
            {
                androidGameViewSwitch.Checked = NaviApplication.NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate;
            }
        }
    }
}

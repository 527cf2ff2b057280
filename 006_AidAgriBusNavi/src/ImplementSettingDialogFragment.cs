/*
 * Builds a dialog for choosing, creating, renaming, deleting and editing implement settings kept
 * as Firestore documents. It shows a list of saved settings and an editable list of per-section
 * widths. The fragment inflates the layout, wires two RecyclerView adapters and fills its fields
 * from NaviService.NaviSettings.CurrentImplementSetting. Clicking, creating or deleting a row
 * through the detail adapter stores an id as current, reloads the current setting and refills the
 * fields. Widths are shown in the user's unit through GetWidthAndIntervalFrom and converted back
 * with GetMetricWidthAndIntervalFrom before they are saved. The section adapter keeps a fixed
 * 64-slot width array and reads its row count back from the fragment through INumberOfSections.
 */
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Aid.AgriBusConnect;
using Aid.Utility;
using Aid.Utility.Common;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Content.Res;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Firebase.Firestore;
using Google.Android.Material.Dialog;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using static Firebase.Firestore.QuerySnapshot;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// The fragment is also the INumberOfSections source handed to ImplementSectionWidthAdapter, so
    /// that adapter's row count always follows NumOfSections here.
    /// </summary>
    public class ImplementSettingDialogFragment : GuidanceBaseDialogFragment, ImplementSettingDialogFragment.INumberOfSections
    {
        private RelativeLayout ImplementSettingDialogLayout { get; set; }
        private AndroidX.AppCompat.Widget.Toolbar Toolbar { get; set; }
        private ImplementDetailAdapter DetailAdapter { get; set; }
        private RecyclerView DetailRecyclerView { get; set; }
        private ImplementSectionWidthAdapter SectionWidthAdapter { get; set; }
        private RecyclerView SectionWidthRecyclerView { get; set; }

        private TextView ImplementName { get; set; }
        private NumericalEditText WEditText { get; set; }
        /// <summary>
        /// Work width as stored in the current setting, before it is converted to the display unit;
        /// it is refreshed by SetValueAndUnit.
        /// </summary>
        private float _W;
        private NumericalEditText GEditText { get; set; }
        /// <summary>
        /// Guidance interval as stored in the current setting, before conversion; it is refreshed
        /// together with _W.
        /// </summary>
        private float _G;
        private SwitchCompat UseSectionGuidanceSwitchCompat { get; set; }

        private TextView SectionGuidanceNumOfSectionsTitle { get; set; }
        private NumericalEditText SectionGuidanceNumOfSections { get; set; }
        private TextView SUnit { get; set; }
        /// <summary>
        /// Section count backing both the count field and the section list's ItemCount; it is
        /// changed only by loading a setting or by editing the count field.
        /// </summary>
        private int NumOfSections { get; set; }
        public int NumberOfSections
        {
            get => NumOfSections;
        }

        private float _R;
        private float _L;
        /// <summary>
        /// Gate for the AfterTextChanged handlers. It starts false, so events raised while the
        /// dialog is built are ignored, and SetValueAndUnit clears it while it writes values into
        /// the fields. Without it, loading a setting would overwrite the loaded per-section widths
        /// with an even split.
        /// </summary>
        private volatile bool _HandleTextChangedEvent;

        public ImplementSettingDialogFragment() : base()
        {
        }

        /// <summary>
        /// Views are looked up and both adapters created before SetImplementName, SetValueAndUnit
        /// and SetUseSectionGuidance run, because those methods write into the views and the
        /// section adapter.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle bundle)
        {
            var view = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.implement_setting_dialog_layout, null);

            ImplementSettingDialogLayout = view.FindViewById<RelativeLayout>(Resource.Id.dialog_implement_setting_dialog_fragment_linear_layout);

            Toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.dialog_implement_setting_dialog_fragment_toolbar);
            Toolbar.InflateMenu(Resource.Menu.short_menu);
            // Toolbar menu actions act on the detail list's multi-selection, which is kept as
            // setting ids by the base adapter.
            Toolbar.MenuItemClick += (sender, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case (Resource.Id.short_menu_select_all):
                        DetailAdapter.SelectAll();
                        break;
                    case (Resource.Id.short_menu_clear_all):
                        DetailAdapter.ClearSelection();
                        break;
                    case (Resource.Id.short_menu_delete):
                        DetailAdapter.DeleteSelectionItems();
                        break;
                }
            };

            // ImplementDetailAdapter を生成する
            DetailAdapter = new ImplementDetailAdapter(NaviFormActivity, NaviService, ImplementSettingDialogLayout);
            // Picking a row makes its setting current. The id is saved to secure storage first,
            // SetCurrentSettings reloads the current setting from it, and only then are the name
            // and values refilled, so the fields show the new setting.
            DetailAdapter.Click += async (sender, e) =>
            {
                FirestoreUtility.SaveValueToSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentImplementSettingDocumentId, e.Setting.Id);
                await NaviService.NaviSettings.SetCurrentSettings();
                SetImplementName();
                SetValueAndUnit();
            };
            // Same sequence as Click, run for a newly created setting.
            DetailAdapter.Create += async (sender, e) =>
            {
                FirestoreUtility.SaveValueToSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentImplementSettingDocumentId, e.Setting.Id);
                await NaviService.NaviSettings.SetCurrentSettings();
                SetImplementName();
                SetValueAndUnit();
            };
            // A rename only touches name and caption, so the width fields are not reloaded.
            DetailAdapter.Rename += (sender, e) =>
            {
                SetImplementName();
            };
            // Runs the same save-reload-refill sequence as Click, using the id carried in the
            // event arguments.
            DetailAdapter.Delete += async (sender, e) =>
            {
                FirestoreUtility.SaveValueToSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentImplementSettingDocumentId, e.Setting.Id);
                await NaviService.NaviSettings.SetCurrentSettings();
                SetImplementName();
                SetValueAndUnit();
            };

            // DetailRecyclerView を生成する
            DetailRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.dialog_implement_setting_dialog_fragment_recycler_view);
            DetailRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            DetailRecyclerView.SetAdapter(DetailAdapter);
            DetailRecyclerView.NestedScrollingEnabled = false;

            // The fragment passes itself so the adapter can ask for the current section count
            // whenever the list is laid out.
            SectionWidthAdapter = new ImplementSectionWidthAdapter(NaviFormActivity, NaviService, ImplementSettingDialogLayout, this);
            SectionWidthRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.dialog_implement_setting_dialog_fragment_section_width_recycler_view);
            SectionWidthRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            SectionWidthRecyclerView.SetAdapter(SectionWidthAdapter);
            SectionWidthRecyclerView.NestedScrollingEnabled = false;

            ImplementName = view.FindViewById<TextView>(Resource.Id.implement_setting_dialog_layout_implement_name);
            WEditText = view.FindViewById<NumericalEditText>(Resource.Id.implement_setting_dialog_layout_w_edit_text);
            GEditText = view.FindViewById<NumericalEditText>(Resource.Id.implement_setting_dialog_layout_g_edit_text);
            // Metric values are edited with 2 decimals and imperial values with 3. Any other unit
            // leaves the fields' own defaults.
            switch (NaviService.NaviSettings.BasicSettings.Unit)
            {
                case AgriBusNaviFirestoreSettings.UnitEnum.Metric:
                    WEditText.NumberOfDigitsAfterPoint = 2;
                    GEditText.NumberOfDigitsAfterPoint = 2;
                    break;
                case AgriBusNaviFirestoreSettings.UnitEnum.Imperial:
                    WEditText.NumberOfDigitsAfterPoint = 3;
                    GEditText.NumberOfDigitsAfterPoint = 3;
                    break;
            }
            // The upper limit is 500 in the stored unit, converted to the display unit, so both
            // fields cap at the same physical size whichever unit is active.
            WEditText.MaxValue = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(500d);
            GEditText.MaxValue = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(500d);

            UseSectionGuidanceSwitchCompat = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.implement_setting_dialog_layout_use_section_guidance_switch_compat);
            UseSectionGuidanceSwitchCompat.CheckedChange += UseSectionGuidanceSwitchCompat_CheckedChange;

            // Section guidance is offered only on paid plans. Invisible, not Gone, keeps the
            // switch's space in the layout.
            if (NaviService.AccountManager.MyPlan != PlanEnum.Free)
            {
                UseSectionGuidanceSwitchCompat.Visibility = ViewStates.Visible;
            }
            else
            {
                UseSectionGuidanceSwitchCompat.Visibility = ViewStates.Invisible;
            }

            SectionGuidanceNumOfSectionsTitle = view.FindViewById<TextView>(Resource.Id.implement_setting_dialog_layout_section_guidance_num_of_sections_title);
            SectionGuidanceNumOfSections = view.FindViewById<NumericalEditText>(Resource.Id.implement_setting_dialog_layout_section_guidance_num_of_sections);
            SectionGuidanceNumOfSections.AfterTextChanged += (sender, e) =>
            {
                // Changing the count resets the widths of the first NumOfSections slots to an even
                // split of the current work width. For example, a width of 6 m over 4 sections
                // gives 1.5 m each. Slots beyond the count keep their old values.
                if (!_HandleTextChangedEvent) return;
                NumOfSections = (int)SectionGuidanceNumOfSections.Value;
                SectionWidthAdapter.UpdateSectionWidth(NumberOfSections, NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(WEditText.Value));
            };
            // The range 1 to 64 matches the 64-slot array in ImplementSectionWidthAdapter and
            // keeps the even split from dividing by zero.
            SectionGuidanceNumOfSections.MinValue = 1;
            SectionGuidanceNumOfSections.MaxValue = 64;

            // Editing the working width redistributes it evenly over the current section count,
            // using the value converted to metric units.
            WEditText.AfterTextChanged += (sender, e) =>
            {
                // Skipped while SetValueAndUnit is loading values, so a loaded per-section layout
                // is not replaced by an even split.
                if (!_HandleTextChangedEvent) return;
                SectionWidthAdapter.UpdateSectionWidth(NumOfSections, NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(WEditText.Value));
            };

            SUnit = view.FindViewById<TextView>(Resource.Id.implement_setting_dialog_layout_s_caption_text_view);

            // Initial fill. SetValueAndUnit re-enables text handling at its end, and
            // SetUseSectionGuidance must run after the switch and the section views are found.
            SetImplementName();
            SetValueAndUnit();
            SetUseSectionGuidance();

            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity, Resource.Style.MaterialAlertDialogTheme);

            // OK starts the asynchronous save and dismisses at once, without waiting for the
            // Firestore write or the reload to finish.
            dialog.SetPositiveButton(GetString(Android.Resource.String.Ok), new System.EventHandler<DialogClickEventArgs>(delegate (object senderAlert, DialogClickEventArgs args)
            {
                SaveSettingValue();
                Dismiss();
            }));
            // Cancel discards field edits. Selections, deletions, renames and current-setting
            // changes made through the list have already been written.
            dialog.SetNegativeButton(GetString(Android.Resource.String.Cancel), new System.EventHandler<DialogClickEventArgs>(delegate (object senderAlert, DialogClickEventArgs args)
            {
                Dismiss();
            }));
            dialog.SetView(view);

            return dialog.Create();
        }

        public override void OnPause()
        {
            base.OnPause();

            DisableCurrentTaskUpdateTimer();
        }

        /// <summary>
        /// Shows the current setting's name, or a placeholder string when the name is null or
        /// empty. It does nothing if NaviFormActivity is null.
        /// </summary>
        private void SetImplementName()
        {
            // UIスレッドでの処理とする
            NaviFormActivity?.RunOnUiThread(() =>
            {
                // 設定 text
                if (string.IsNullOrEmpty(NaviService.NaviSettings.CurrentImplementSetting.Name))
                {
                    // A placeholder is shown instead of an empty label.
                    ImplementName.Text = GetString(Resource.String.implement_setting_dialog_layout_implement_name_is_not_set);
                }
                else
                {
                    ImplementName.Text = NaviService.NaviSettings.CurrentImplementSetting.Name;
                }
            });
        }

        /// <summary>
        /// Fills the width, interval, unit captions, section list and section count from the
        /// current setting on the UI thread.
        /// </summary>
        private void SetValueAndUnit()
        {
            // UIスレッドでの処理とする
            NaviFormActivity.RunOnUiThread(() =>
            {
                // Programmatic writes below raise AfterTextChanged, so the handlers are silenced
                // until the last field is set.
                _HandleTextChangedEvent = false;

                // Stored values are converted to the display unit before they go into the fields.
                _G = (float)NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval;
                _W = (float)NaviService.NaviSettings.CurrentImplementSetting.WorkWidth;
                WEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(_W);
                GEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(_G);
                string unit = NaviService.NaviSettings.WidthAndIntervalUnitText;
                WEditText.Unit = unit;
                GEditText.Unit = unit;
                SUnit.Text = string.Format(GetString(Resource.String.implement_setting_dialog_layout_s_unit), unit);

                // The widths are copied into the adapter and NumOfSections is set before
                // NotifyDataSetChanged, because the adapter's ItemCount reads NumOfSections during
                // the rebind.
                SectionWidthAdapter.UpdateSectionList(NaviService.NaviSettings.CurrentImplementSetting);
                NumOfSections = NaviService.NaviSettings.CurrentImplementSetting.NumOfSections;
                SectionWidthAdapter.NotifyDataSetChanged();

                // Setting the count field here would normally trigger an even split; the cleared
                // flag keeps the loaded widths.
                SectionGuidanceNumOfSections.Value = NaviService.NaviSettings.CurrentImplementSetting.NumOfSections;


                // From here on, user edits to the width and count fields update the section widths
                // again.
                _HandleTextChangedEvent = true;
            });
        }

        /// <summary>
        /// Restores the section-guidance switch from the current setting and shows or hides the
        /// section views to match.
        /// </summary>
        private void SetUseSectionGuidance()
        {
            // UIスレッドでの処理とする
            NaviFormActivity?.RunOnUiThread(() =>
            {
                // Assigning Checked raises CheckedChange only when the value changes, so the
                // visibility is also updated explicitly for the unchanged case.
                UseSectionGuidanceSwitchCompat.Checked = NaviService.NaviSettings.CurrentImplementSetting.UseSectionControl;
                UpdateSectionGuidanceVisibility();
            });
        }

        /// <summary>
        /// Persists the field values into the current setting's Firestore document, then reloads
        /// all implement settings. It is async void, so callers cannot await it and any exception
        /// is not returned to them.
        /// </summary>
        private async void SaveSettingValue()
        {
            float guidanceInterval = NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(GEditText.Value);
            float workWidth = NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(WEditText.Value);

            // An active reference line takes the new guidance interval immediately, before the
            // document is written.
            if (NaviService.CurrentRefLine != null)
            {
                NaviService.CurrentRefLine.GuidanceInterval = guidanceInterval;
            }

            bool useSectionGuidance = UseSectionGuidanceSwitchCompat.Checked;
            int numOfSections = (int)SectionGuidanceNumOfSections.Value;
            // All 64 slots are always written, including those beyond numOfSections, so widths for
            // unused sections survive a later increase of the count.
            Java.Util.ArrayList arrayListSectionWidthList = new Java.Util.ArrayList(64);
            for (int i = 0; i < 64; i++)
            {
                arrayListSectionWidthList.Add(SectionWidthAdapter.SectionWidthList[i].ToRound(1));
            }

            // The document path is built from the current setting's own session id and document id
            // under the "navi_settings_implement" collection with "v1".
            NaviImplementSettingsDocument document = NaviService.NaviSettings.CurrentImplementSetting;
            DocumentReference reference = NaviService.NaviSettings.GetSettingDocumentReference(document.SessionId,
                                                                                               "navi_settings_implement",
                                                                                               document.Id,
                                                                                               "v1");
            // Values are in metric. updated_at comes from the device clock, not from a server
            // timestamp.
            Dictionary<string, Java.Lang.Object> updates = new Dictionary<string, Java.Lang.Object>()
            {
                { "use_section_control", useSectionGuidance },
                { "num_of_sections", numOfSections },
                { "guidance_interval", guidanceInterval },
                { "work_width", workWidth },
                { "section_width_list", arrayListSectionWidthList },
                { "updated_at", FirestoreUtility.GetJavaDate(DateTime.Now) },
            };
            // The reload after the update refreshes NaviSettings from the server so the list and
            // the current setting show what was saved.
            await NaviService.FirestoreService.UpdateDocument(reference, updates);

            // Firestoreサーバーからデータを取得する
            await NaviService.NaviSettings.LoadImplementSettings(NaviService.FirestoreService.SessionIds, false);
        }

        private void GEditText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            var editText = (ExtendedEditText)sender;

            if (!_HandleTextChangedEvent)
            {
                return;
            }

            _HandleTextChangedEvent = false;

            ClearErrorMassage(editText);
            if (ValidateEmpty(editText) &&
                ValidateNumber(editText))
            {
                ValidateValue(editText);
            }

            _HandleTextChangedEvent = true;
        }

        private void WEditText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            var editText = (ExtendedEditText)sender;

            if (!_HandleTextChangedEvent)
            {
                return;
            }

            _HandleTextChangedEvent = false;

            ClearErrorMassage(editText);
            if (ValidateEmpty(editText) &&
                ValidateNumber(editText))
            {
                ValidateValue(editText);
            }

            _HandleTextChangedEvent = true;
        }

        /// <summary>
        /// While section guidance is on, the total width cannot be typed; the sections are edited
        /// one by one instead.
        /// </summary>
        private void UseSectionGuidanceSwitchCompat_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            WEditText.Enabled = !UseSectionGuidanceSwitchCompat.Checked;
            UpdateSectionGuidanceVisibility();
        }

        /// <summary>
        /// The count title, count field, unit caption and section list are all shown or all removed
        /// (Gone) together, following the switch.
        /// </summary>
        private void UpdateSectionGuidanceVisibility()
        {
            ViewStates viewStates = UseSectionGuidanceSwitchCompat.Checked ? ViewStates.Visible : ViewStates.Gone;
            SectionGuidanceNumOfSectionsTitle.Visibility = viewStates;
            SectionWidthRecyclerView.Visibility = viewStates;
            SUnit.Visibility = viewStates;
            SectionGuidanceNumOfSections.Visibility = viewStates;

        }

        private void SectionGuidanceNumOfSections_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            NumOfSections = (int)SectionGuidanceNumOfSections.Value;
            SectionWidthAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Clears any error shown on the field before it is validated again.
        /// </summary>
        private void ClearErrorMassage(ExtendedEditText editText)
        {
            editText.Error = null;
        }

        /// <summary>
        /// 必須チェック.<br></br>
        /// エラー状態ならエラーメッセージを表示し、falseを返却する
        /// </summary>
        /// <returns>true/false</returns>
        private bool ValidateEmpty(ExtendedEditText editText)
        {
            int errorMessageId = Resource.String.implement_setting_dialog_layout_input_message_error_required;
            return ValidationUtils.ValidateAsRequiredEditText(editText, errorMessageId);
        }

        /// <summary>
        /// 数値チェック.<br></br>
        /// エラー状態ならエラーメッセージを表示し、falseを返却する
        /// </summary>
        /// <returns>true/false</returns>
        private bool ValidateNumber(ExtendedEditText editText)
        {
            int errorMessageId = Resource.String.implement_setting_dialog_layout_input_message_error_required;
            return ValidationUtils.ValidateAsFloatEditText(editText, errorMessageId);
        }

        private bool ValidateValue(ExtendedEditText editText)
        {
            return true;
        }

        /// <summary>
        /// Lists every loaded implement setting. It highlights the current one, toggles
        /// multi-selection on long press and writes deletions, creations and name or caption edits
        /// straight to Firestore.
        /// </summary>
        public class ImplementDetailAdapter : RecyclerViewAdapter
        {
            public event EventHandler<SettingDocumentEventArgs> Click;
            public event EventHandler<SettingDocumentEventArgs> Create;
            public event EventHandler Rename;
            public event EventHandler<SettingDocumentEventArgs> Delete;

            private RelativeLayout ImplementSettingDialogLayout { get; set; }
            /// <summary>
            /// Position of the last clicked row; only that row shows its caption. -1 means no row
            /// has been clicked.
            /// </summary>
            private int ClickedPosition = -1;

            // FreePlan 向け制限チェック用 boundString
            public const string FreePlanRestrictionBoundString = "FreePlanRestricted";


            /// <summary>
            /// The dialog layout is kept as the anchor for snackbar messages.
            /// </summary>
            public ImplementDetailAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService, RelativeLayout implementSettingDialogLayout) : base(naviFormActivity, naviService)
            {
                ImplementSettingDialogLayout = implementSettingDialogLayout;
            }

            // CreateViewHolder は必須のオーバーライド
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Each card gets the base adapter's background resource.
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.implement_setting_document_card_view, parent, false);
                itemView.SetBackgroundResource(BackgroundResourceId);

                return new ImplementDetailViewHolder(itemView);
            }

            /// <summary>
            /// Binds one setting to a recycled holder. Per-setting data is rewritten on every bind,
            /// but event handlers are attached only once per holder.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var vh = holder as ImplementDetailViewHolder;
                // A holder that was never bound has a null BoundString. Checking it keeps handlers
                // from piling up each time the holder is reused.
                bool needsInitialize = (vh.BoundString == null);

                NaviImplementSettingsDocument setting = GetSettingFromPosition(position);
                // With no setting at this position, the row is blanked and given an empty
                // BoundString.
                if (setting == null)
                {
                    vh.BoundString = string.Empty;
                    vh.IsSelected = false;
                    vh.Name.Text = string.Empty;
                    vh.WorkWidth.Text = string.Empty;
                    vh.GuidanceInterval.Text = string.Empty;
                    vh.Caption.Text = string.Empty;
                }
                else
                {
                    // The setting that is currently in use is drawn in the highlight color, and
                    // every other row in the default color.
                    Color currentSelectedTextColor = (setting.Id == NaviService.NaviSettings.CurrentImplementSetting.Id) ?
                        RecyclerViewAdapter.CurrentSelectedTextColor : RecyclerViewAdapter.DefaultTextColor;
                    vh.SetViewHolderTextColor(currentSelectedTextColor);
                    vh.BoundString = setting.Id;
                    // Selection is keyed by setting id, not by position, so it survives reloads
                    // that reorder the list.
                    vh.IsSelected = SelectedItemKeyList.Contains(setting.Id);

                    if (string.IsNullOrEmpty(setting.Name))
                    {
                        vh.Name.Text = NaviFormActivity.GetString(Resource.String.implement_setting_dialog_layout_implement_name_is_not_set);
                    }
                    else
                    {
                        vh.Name.Text = setting.Name;
                    }
                    vh.WorkWidth.Text = NaviService.NaviSettings.GetWidthAndIntervalTextFrom(setting.WorkWidth, true);
                    vh.GuidanceInterval.Text = NaviService.NaviSettings.GetWidthAndIntervalTextFrom(setting.GuidanceInterval, true);

                    // The caption is shown only under the last clicked row and is removed from
                    // layout (Gone) elsewhere.
                    if (position == ClickedPosition)
                    {
                        vh.Caption.Visibility = ViewStates.Visible;
                        vh.Caption.Text = setting.Caption;
                    }
                    else
                    {
                        vh.Caption.Visibility = ViewStates.Gone;
                    }
                }

                if (needsInitialize)
                {
                    // Every change to a caption is written to Firestore at once. The document is
                    // looked up by the holder's current BoundString, so a recycled holder writes
                    // to the setting it now shows.
                    vh.Caption.AfterTextChanged += async (sender, e) =>
                      {
                          NaviImplementSettingsDocument document = NaviService.NaviSettings.ImplementSettings.Where(item => item.Id == vh.BoundString).First();
                          await UpdateNameAndCaption(document.SessionId, document.Id, document.Name, ((EditText)sender).Text);
                      };

                    // The row's setting and position are read at click time from LayoutPosition,
                    // not captured at bind time. The click is reported, and the whole list is
                    // rebound so the caption and highlight move to the clicked row.
                    vh.View.Click += (sender, e) =>
                    {
                        if (Click != null)
                        {
                            Click(this, new SettingDocumentEventArgs(GetSettingFromPosition(vh.LayoutPosition), vh.LayoutPosition));
                            ClickedPosition = vh.LayoutPosition;
                            NotifyDataSetChanged();
                        }
                    };
                    // A long press toggles the row's id in SelectedItemKeyList without duplicates.
                    // Rows marked with FreePlanRestrictionBoundString cannot be selected.
                    vh.View.LongClick += (sender, e) =>
                    {
                        // FreePlan 向け制限対象Itemをマークする
                        if (vh.BoundString == FreePlanRestrictionBoundString)
                        {
                            return;
                        }

                        if (vh.IsSelected)
                        {
                            vh.IsSelected = false;

                            if (SelectedItemKeyList.Contains(vh.BoundString))
                            {
                                SelectedItemKeyList.Remove(vh.BoundString);
                            }
                        }
                        else
                        {
                            vh.IsSelected = true;

                            if (!SelectedItemKeyList.Contains(vh.BoundString))
                            {
                                SelectedItemKeyList.Add(vh.BoundString);
                            }
                        }

                        // The background is recolored right away to show the new selection state,
                        // and listeners are told the selection changed.
                        vh.View.SetBackgroundColor(GetColumnColor(vh.LayoutPosition, vh));
                        InvokeSelectionChangedEvent(vh);

                    };
                }

                // The background is recomputed on every bind, because a recycled holder may carry
                // another row's color.
                vh.View.SetBackgroundColor(GetColumnColor(vh.LayoutPosition, vh));
            }

            /// <summary>
            /// Returns 0 while the list is null. A NullReferenceException while reading it is
            /// reported to App Center Crashes and also yields 0.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    int count = 0;

                    try
                    {
                        if (NaviService.NaviSettings.ImplementSettings != null)
                        {
                            count = NaviService.NaviSettings.ImplementSettings.Count;
                        }
                        else
                        {
                            count = 0;
                        }
                    }
                    catch (NullReferenceException e)
                    {
                        // The error is only reported; count keeps its value of 0.
                        Crashes.TrackError(e);
                    }

                    return count;
                }
            }

            public override GeoInfoItem GetItemFrom(int position)
            {
                // 本メソッドを使用すると選択中の距離単位で値を正常に取得できなくなります
                // 本メソッドは使用しないで下さい
                return null;
            }

            /// <summary>
            /// Indexes the loaded list directly; position must be below ItemCount.
            /// </summary>
            public NaviImplementSettingsDocument GetSettingFromPosition(int position)
            {
                return NaviService.NaviSettings.ImplementSettings[position];
            }

            /// <summary>
            /// Adds each loaded setting id that is not selected yet, so repeated calls create no
            /// duplicates, then rebinds all rows.
            /// </summary>
            public void SelectAll()
            {
                List<string> selectedItemList = SelectedItemKeyList;
                for (int i = 0; i < NaviService.NaviSettings.ImplementSettings.Count; i++)
                {
                    if (!selectedItemList.Contains(NaviService.NaviSettings.ImplementSettings[i].Id))
                    {
                        selectedItemList.Add(NaviService.NaviSettings.ImplementSettings[i].Id);
                    }
                }
                NotifyDataSetChanged();
            }

            /// <summary>
            /// Asks for confirmation before deleting every selected setting. With nothing selected,
            /// it shows a snackbar instead.
            /// </summary>
            public void DeleteSelectionItems()
            {
                if (NumOfSelectedItems > 0)
                {
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.MaterialAlertDialogTheme);
                    dialog.SetTitle(NaviFormActivity.GetString(Resource.String.alert_title_message_deletion_of_selected_item_content));
                    dialog.SetMessage(string.Format(NaviFormActivity.GetString(Resource.String.alert_message_deletion_of_selected_item), NumOfSelectedItems));
                    dialog.SetPositiveButton(Android.Resource.String.Ok, async (dsender, de) =>
                    {
                        var list = SelectedItemKeyList;

                        // If the current setting is among the selected ids, the whole batch is
                        // refused and nothing is deleted.
                        bool allow = true;
                        foreach (string boundString in list)
                        {
                            if (boundString == NaviService.NaviSettings.CurrentImplementSetting.Id)
                            {
                                // 使用中データは削除禁止
                                allow = false;
                                break;
                            }
                        }
                        if (allow)
                        {
                            foreach (string boundString in list)
                            {
                                // Deletes run one after another, under the current session's
                                // settings collection.
                                await FirebaseFirestore.Instance
                                                       .Collection("navi_settings_implement")
                                                       .Document("v1")
                                                       .Collection("sessions")
                                                       .Document(NaviService.FirestoreService.CurrentSessionId)
                                                       .Collection("settings")
                                                       .Document(boundString)
                                                       .Delete();
                            }
                            // After the deletes, the reload refreshes the list so the removed rows
                            // disappear on rebind.
                            await NaviService.NaviSettings.LoadImplementSettings(NaviService.FirestoreService.SessionIds, false);
                            NotifyDataSetChanged();
                        }
                        else
                        {
                            NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.message_cant_delete_current_settings), ImplementSettingDialogLayout);
                        }

                        // Both buttons call ResumeScreenSettings when the dialog is closed by a
                        // button.
                        NaviFormActivity.ResumeScreenSettings();
                    });
                    dialog.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
                    {
                        NaviFormActivity.ResumeScreenSettings();
                    });
                    dialog.Show();
                }
                else
                {
                    // Shown when NumOfSelectedItems is zero.
                    NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.alert_message_select_at_least_one_item), ImplementSettingDialogLayout);
                }
            }

            /// <summary>
            /// Opens a name-and-caption dialog and, once a name is entered, creates a new setting
            /// document in the current session.
            /// </summary>
            public void CreateItem()
            {
                var view = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.implement_setting_document_create_caption_edit_text_view, null);
                EditText nameEditText = view.FindViewById<EditText>(Resource.Id.implement_setting_document_create_caption_edit_text_view_name);
                // The name field is checked on each edit, so the required-field error appears or
                // clears as the user types.
                nameEditText.AfterTextChanged += (sender, e) =>
                {
                    nameEditText.Error = null;
                    int errorMessageId = Resource.String.implement_setting_dialog_layout_input_message_error_required;
                    ValidationUtils.ValidateAsRequiredEditText(nameEditText, errorMessageId);
                };
                EditText captionEditText = view.FindViewById<EditText>(Resource.Id.implement_setting_document_create_caption_edit_text_view_caption);

                var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.MaterialAlertDialogTheme);
                dialog.SetView(view);
                dialog.SetTitle(NaviFormActivity.GetString(Resource.String.dialog_title_new_implement_setting));
                // The builder's button handlers are empty; real handlers are attached to the
                // buttons after Show, and the dialog is closed only through explicit Dismiss
                // calls.
                dialog.SetPositiveButton(NaviFormActivity.GetString(Resource.String.create), new System.EventHandler<DialogClickEventArgs>(delegate (object senderAlert, DialogClickEventArgs args)
                {
                }));
                dialog.SetNegativeButton(NaviFormActivity.GetString(Android.Resource.String.Cancel), new System.EventHandler<DialogClickEventArgs>(delegate (object senderAlert, DialogClickEventArgs args)
                {
                }));

                var creatingDialog = dialog.Create();
                creatingDialog.Show();

                // Create ボタンをクリックした場合
                creatingDialog.GetButton(Android.Content.DialogInterface.ButtonPositive).Click += async (sender, e) =>
                {
                    // With an empty name, the handler returns early and the dialog stays open,
                    // showing the error.
                    nameEditText.Error = null;
                    int errorMessageId = Resource.String.implement_setting_dialog_layout_input_message_error_required;
                    if (!ValidationUtils.ValidateAsRequiredEditText(nameEditText, errorMessageId))
                    {
                        return;
                    }

                    string name = nameEditText.Text;
                    string caption = captionEditText.Text;

                    // An empty caption is replaced by "(" + the created-at label + " : " + the
                    // current time + ")".
                    if (string.IsNullOrEmpty(caption))
                    {
                        caption = "(" + NaviFormActivity.GetString(Resource.String.created_at) + " : " + DateTimeProxy.Now.ToString() + ")";
                    }

                    NaviImplementSettingsDocument document = new NaviImplementSettingsDocument(NaviService.FirestoreService.CurrentSessionId)
                    {
                        Name = name,
                        Caption = caption,
                    };

                    // created_at and updated_at use server timestamps, unlike
                    // UpdateNameAndCaption, which sends the device time.
                    Java.Util.HashMap map = document.ConvertToHashMap();
                    map.Put("created_at", FieldValue.ServerTimestamp());
                    map.Put("updated_at", FieldValue.ServerTimestamp());

                    // The new document gets a freshly generated id, not the setting object's own
                    // Id.
                    var uuidString = FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    await FirebaseFirestore.Instance
                                           .Collection("navi_settings_implement")
                                           .Document("v1")
                                           .Collection("sessions")
                                           .Document(NaviService.FirestoreService.CurrentSessionId)
                                           .Collection("settings")
                                           .Document(uuidString)
                                           .Set(map);
                    // The reload must finish before NotifyDataSetChanged so the new setting is in
                    // the list when rows are rebound.
                    await NaviService.NaviSettings.LoadImplementSettings(NaviService.FirestoreService.SessionIds, false);
                    
                    // viewを再生成する
                    NotifyDataSetChanged();
                    creatingDialog.Dismiss();
                };

                // Cancel ボタンをクリックした場合
                creatingDialog.GetButton(Android.Content.DialogInterface.ButtonNegative).Click += (sender, e) =>
                {
                    creatingDialog.Dismiss();
                };
            }

            /// <summary>
            /// Edits the name and caption of the current setting, not of a selected row, in the
            /// same dialog layout used for creation.
            /// </summary>
            public void RenameItem()
            {
                // An unnamed setting is pre-filled with the placeholder text.
                string name = string.IsNullOrEmpty(NaviService.NaviSettings.CurrentImplementSetting.Name) ? NaviFormActivity.GetString(Resource.String.implement_setting_dialog_layout_implement_name_is_not_set) : NaviService.NaviSettings.CurrentImplementSetting.Name;
                string caption = NaviService.NaviSettings.CurrentImplementSetting.Caption;

                var view = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.implement_setting_document_create_caption_edit_text_view, null);
                EditText nameEditText = view.FindViewById<EditText>(Resource.Id.implement_setting_document_create_caption_edit_text_view_name);
                nameEditText.Text = name;
                nameEditText.AfterTextChanged += (sender, e) =>
                {
                    nameEditText.Error = null;
                    int errorMessageId = Resource.String.implement_setting_dialog_layout_input_message_error_required;
                    ValidationUtils.ValidateAsRequiredEditText(nameEditText, errorMessageId);
                };
                EditText captionEditText = view.FindViewById<EditText>(Resource.Id.implement_setting_document_create_caption_edit_text_view_caption);
                captionEditText.Text = caption;

                var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.MaterialAlertDialogTheme);
                dialog.SetView(view);
                // The title reuses the new-setting title string, followed by the pre-filled name.
                dialog.SetTitle(NaviFormActivity.GetString(Resource.String.dialog_title_new_implement_setting) + " : " + name);
                dialog.SetPositiveButton(NaviFormActivity.GetString(Resource.String.apply), new System.EventHandler<DialogClickEventArgs>(delegate (object senderAlert, DialogClickEventArgs args)
                {
                }));
                dialog.SetNegativeButton(NaviFormActivity.GetString(Android.Resource.String.Cancel), new System.EventHandler<DialogClickEventArgs>(delegate (object senderAlert, DialogClickEventArgs args)
                {

                }));

                var creatingDialog = dialog.Create();
                creatingDialog.Show();
                // Writes only after the name passes the required check, then rebinds the list and
                // closes. An invalid name keeps the dialog open.
                creatingDialog.GetButton(Android.Content.DialogInterface.ButtonPositive).Click += async (sender, e) =>
                {
                    nameEditText.Error = null;
                    int errorMessageId = Resource.String.implement_setting_dialog_layout_input_message_error_required;
                    if (ValidationUtils.ValidateAsRequiredEditText(nameEditText, errorMessageId))
                    {
                        var n = nameEditText.Text;
                        string c = captionEditText.Text;
                        await UpdateNameAndCaption(NaviService.FirestoreService.CurrentSessionId,
                                                   NaviService.NaviSettings.CurrentImplementSetting.Id,
                                                   n, c);
                        NotifyDataSetChanged();

                        creatingDialog.Dismiss();
                    }
                };
                creatingDialog.GetButton(Android.Content.DialogInterface.ButtonNegative).Click += (sender, e) =>
                {
                    creatingDialog.Dismiss();
                };
            }


            /// <summary>
            /// Updates the name, caption and updated_at of one setting document. The path is built
            /// from the given session and document ids, not taken from the current setting.
            /// </summary>
            private async Task UpdateNameAndCaption(string sessionId, string documentId, string name, string caption)
            {
                // updated_at is taken from the device clock, as Unix milliseconds.
                Java.Util.Date date = new Java.Util.Date(System.DateTimeOffset.Now.ToUnixTimeMilliseconds());

                DocumentReference reference = FirebaseFirestore.Instance
                                                    .Collection("navi_settings_implement")
                                                    .Document("v1")
                                                    .Collection("sessions")
                                                    .Document(sessionId)
                                                    .Collection("settings")
                                                    .Document(documentId);

                Dictionary<string, Java.Lang.Object> updates = new Dictionary<string, Java.Lang.Object>()
                {
                    { "name", name },
                    { "caption", caption },
                    { "updated_at", date }
                };
                await NaviService.FirestoreService.UpdateDocument(reference, updates);
            }


            /// <summary>
            /// Card views for one setting. Caption is an EditText so it can be edited in place.
            /// </summary>
            public class ImplementDetailViewHolder : RecyclerViewHolder
            {
                public ImplementDetailViewHolder(View item) : base(item)
                {
                    Name = item.FindViewById<TextView>(Resource.Id.implement_setting_document_card_view_text_view_name);
                    WorkWidthTitle = item.FindViewById<TextView>(Resource.Id.implement_setting_document_card_view_text_view_width_title);
                    WorkWidth = item.FindViewById<TextView>(Resource.Id.implement_setting_document_card_view_text_view_width);
                    GuidanceIntervalTitle = item.FindViewById<TextView>(Resource.Id.implement_setting_document_card_view_text_view_interval_title);
                    GuidanceInterval = item.FindViewById<TextView>(Resource.Id.implement_setting_document_card_view_text_view_interval);
                    Caption = item.FindViewById<EditText>(Resource.Id.implement_setting_document_card_view_text_view_caption);
                }

                public TextView Name { get; private set; }
                public TextView WorkWidthTitle { get; private set; }
                public TextView WorkWidth { get; private set; }
                public TextView GuidanceIntervalTitle { get; private set; }
                public TextView GuidanceInterval { get; private set; }
                public EditText Caption { get; private set; }

                /// <summary>
                /// Applies one color to every text view on the card. OnBindViewHolder uses it to
                /// mark the current setting.
                /// </summary>
                public void SetViewHolderTextColor(Color color)
                {
                    Name.SetTextColor(color);
                    WorkWidthTitle.SetTextColor(color);
                    WorkWidth.SetTextColor(color);
                    GuidanceIntervalTitle.SetTextColor(color);
                    GuidanceInterval.SetTextColor(color);
                    Caption.SetTextColor(color);
                }
            }
        }

        /// <summary>
        /// Shows one editable width per section. It keeps the widths in metric in a fixed array,
        /// shows them in the display unit, and takes its row count from the owning fragment.
        /// </summary>
        public class ImplementSectionWidthAdapter : RecyclerViewAdapter
        {
            /// <summary>
            /// The count source is read on every ItemCount call, so changing NumOfSections followed
            /// by a notify resizes the list.
            /// </summary>
            private ImplementSettingDialogFragment.INumberOfSections INumberOfSections;

            /// <summary>
            /// Always 64 entries, the highest section count the dialog allows. Only the first
            /// NumberOfSections are shown, but all 64 are saved.
            /// </summary>
            public float[] SectionWidthList { get; private set; }

            private RelativeLayout ImplementSettingDialogLayout { get; set; }

            public ImplementSectionWidthAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService, RelativeLayout implementSettingDialogLayout, INumberOfSections numberOfSections) : base(naviFormActivity, naviService)
            {
                ImplementSettingDialogLayout = implementSettingDialogLayout;
                // A new adapter starts with all widths at zero until UpdateSectionList or
                // UpdateSectionWidth fills them.
                SectionWidthList = new float[64];
                INumberOfSections = numberOfSections;
            }

            // CreateViewHolder は必須のオーバーライド
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.implement_setting_section_width_card_view, parent, false);
                itemView.SetBackgroundResource(BackgroundResourceId);

                return new ImplementSectionWidthViewHolder(itemView);
            }

            /// <summary>
            /// Shows the width at this position in the display unit, with a 1-based section number.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var vh = holder as ImplementSectionWidthViewHolder;
                bool needsInitialize = (vh.BoundString == null);

                var width = SectionWidthList[position];

                // The position is stored as text so the one-time edit handler writes to the index
                // the holder shows now, even after recycling.
                vh.BoundString = position.ToString();
                vh.SectionNumber.Text = (position + 1).ToString();

                // Stored values are converted to the display unit here; the edit handler converts
                // them back.
                vh.SectionWidth.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(width);
                vh.SectionWidth.Unit = NaviService.NaviSettings.WidthAndIntervalUnitText;

                if (needsInitialize)
                {
                    vh.SectionWidth.AfterTextChanged += (sender, e) =>
                    {
                        // 識別用文字列をint型に変換
                        var boundIndex = int.Parse(vh.BoundString);
                        // Each edit is converted back to metric and stored in the slot named by
                        // BoundString; nothing is written to Firestore until the fragment saves.
                        var uiValue = vh.SectionWidth.Value;
                        var metricsValue = NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(uiValue);
                        SectionWidthList[boundIndex] = metricsValue;
                    };

                }
                vh.View.SetBackgroundColor(GetColumnColor(vh.LayoutPosition, vh));
            }

            /// <summary>
            /// The row count comes from the fragment's NumberOfSections, not from the array length.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    return INumberOfSections.NumberOfSections;
                }
            }

            public override GeoInfoItem GetItemFrom(int position)
            {
                // 本メソッドを使用すると選択中の距離単位で値を正常に取得できなくなります
                // 本メソッドは使用しないで下さい
                return null;
            }

            /// <summary>
            /// Copies as many widths as the setting holds into the start of the array, without
            /// notifying the view. Any later slots keep their previous values.
            /// </summary>
            public void UpdateSectionList(NaviImplementSettingsDocument implementSetting)
            {
                for (int i = 0; i < implementSetting.SectionWidthList.Count; i++)
                {
                    SectionWidthList[i] = (float)implementSetting.SectionWidthList[i];
                }
            }

            /// <summary>
            /// Sets each of the first numberOfSections slots to workWidth / numberOfSections and
            /// rebinds. For example, 5 and 2 give 2.5 each. A count of 0 changes nothing.
            /// </summary>
            public void UpdateSectionWidth(int numberOfSections, float workWidth)
            {
                for (int i = 0; i < numberOfSections;i++)
                {
                    SectionWidthList[i] = workWidth / numberOfSections;
                }
                NotifyDataSetChanged();

            }

            /// <summary>
            /// Holds the section number label and the numeric width field of one row.
            /// </summary>
            public class ImplementSectionWidthViewHolder : RecyclerViewHolder
            {
                public ImplementSectionWidthViewHolder(View item) : base(item)
                {
                    SectionNumber = item.FindViewById<TextView>(Resource.Id.implement_setting_section_width_card_view_text_view_section_number);
                    SectionWidth = item.FindViewById<NumericalEditText>(Resource.Id.implement_setting_section_width_card_view_edit_text_view_section_width);
                }

                public TextView SectionNumber { get; private set; }
                public NumericalEditText SectionWidth { get; private set; }
                public View SectionWidthPicker { get; private set; }

            }
        }

        /// <summary>
        /// Lets the section adapter read the section count without depending on the dialog fragment
        /// type.
        /// </summary>
        public interface INumberOfSections
        {
            int NumberOfSections { get; }
        }

    }
}

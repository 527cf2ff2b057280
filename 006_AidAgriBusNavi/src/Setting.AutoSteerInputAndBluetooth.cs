/*
 * Handles the auto-steer settings screen and the Bluetooth device list for GNSS sources. On the
 * auto-steer side, each gain and threshold has both a 0–100 seekbar and a numeric field. The
 * handlers keep the two in step and then persist everything through SaveAutoSteerValue, with the
 * shared flag AutoSteerSeekbarPreventFeedback keeping one side's write from echoing back. Two
 * helpers convert between stored values and seekbar positions. On the Bluetooth side,
 * InitBluetoothDeviceView must run first: it creates the shared device list, the adapter and a
 * broadcast receiver. SetBluetoothDeviceValue then refills that list from bonded devices, filtered
 * by the current GNSS source, and scans when nothing matches.
 */
using Aid.AgriBusCore;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Text;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        /// <summary>
        /// Any change of the motor gain radio group simply persists the whole auto-steer setting
        /// set; nothing here depends on which button was checked.
        /// </summary>
        private void AutoSteer_HxgnMotorGainRadioGroup_CheckedChange(object sender, Android.Widget.RadioGroup.CheckedChangeEventArgs e)
        {
            SaveAutoSteerValue();
        }

        private void AutoSteer_CenterCalButton_Click(object sender, EventArgs e)
        {
            // Centre calibration needs a connected steering unit; otherwise a toast is shown and
            // the offset field is left as it was.
            if (NaviService.AutoDriveSteerConnectionStatus != AutoDriveConnectionStatusEnum.Connected)
            {
                NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.navi_errormes32));
                return;
            }

            NaviFormActivity.ShowSteeringCenterDialog(true);
            // The offset field is refreshed from CenterOffset right after ShowSteeringCenterDialog
            // returns, formatted to three decimals, so 0.1234 shows as "0.123".
            AutoSteerCenterOffsetEditText.Text = $"{NaviService.NaviSettings.CurrentAutoSteerSetting.CenterOffset:0.000}";
        }

        private void AutoSteer_ResetInternalParamsButton_Click(object sender, EventArgs e)
        {
            // The reset is guarded by a confirmation dialog: only the positive button calls
            // ResetGainedOffsetIntegral, and Cancel does nothing beyond closing.
            AndroidX.AppCompat.App.AlertDialog.Builder dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.Theme_AppCompat_Dialog_TwoButtonsMessage_CustomTextSeize);
            dialogBuilder.SetMessage(NaviService.GetResourceString(Resource.String.navi_action_reset_internal_params_warning_message));
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (_sender, _e) =>
            {
                //キャンセル押下
                return;
            });
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (_sender, _e) =>
            {
                //OK押下
                NaviService.GuidanceController.AutoDriveModule.ResetGainedOffsetIntegral();
            });

            // The dialog is created and shown on the UI thread. Its dismiss handler restores the
            // settings screen whichever way the dialog closes, whether by OK, Cancel or back.
            this.NaviFormActivity.RunOnUiThread(() =>
            {
                AndroidX.AppCompat.App.AlertDialog dialog = dialogBuilder.Create();
                dialog.DismissEvent += (_sender, _e) =>
                {
                    this.NaviFormActivity.ResumeScreenSettings();
                };
                this.NaviFormActivity.ShowExternalDialog(dialog);
            });
        }

        /// <summary>
        /// The save runs only when the empty, number and value checks all return true in that
        /// order; if any returns false, the typed text stays but nothing is stored.
        /// </summary>
        private void AutoSteer_EditText_AfterTextChanged(object sender, EventArgs ev)
        {
            ExtendedEditText editText = (ExtendedEditText)sender;
            AutoSteerClearErrorMassage(editText);
            if (AutoSteerValidateEmpty(editText) == true)
            {
                if (AutoSteerValidateNumber(editText) == true)
                {
                    if (AutoSteerValidateValue(editText) == true)
                    {
                        try
                        {
                            SaveAutoSteerValue();
                        }
                        catch (Exception e)
                        {
                            // A failing save is reported to App Center as a handled error instead
                            // of crashing the text-change callback; the field keeps the typed
                            // text.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fields without a seekbar are saved on every text change with no range or pair checks of
        /// their own; save errors are only reported.
        /// </summary>
        private void AutoSteer_NumericalEditText_AfterTextChanged(object sender, EventArgs e)
        {
            try
            {
                SaveAutoSteerValue();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private void AutoSteer_EditTextForSeekbar_AfterTextChanged(object sender, EventArgs ev)
        {
            // Shared text-change handler for every numeric field paired with a seekbar. The
            // field's number is used directly as the seekbar progress, so these fields hold values
            // on the seekbar's 0–100 position scale.
            NumericalEditText editText = (NumericalEditText)sender;

            try
            {
                // The cast truncates any fraction, so a field value of 37.9 moves the bar to 37.
                int progress = (int)editText.Value;
                // The flag is raised before any bar moves, so AutoSteerSeekBarStopTrackingTouch
                // does nothing while this handler is writing, and the bar does not push a value
                // back into the field.
                AutoSteerSeekbarPreventFeedback = true;

                // Pair rule: the high P value may not exceed the P value. For example, with P at
                // 40, typing 55 into the high field clamps it to 40, writes 40 back to that field
                // and sets the bar to 40.
                if (editText == AutoSteerParamPGainHighEditText)
                {
                    int max = (int)AutoSteerParamPGainEditText.Value;
                    if (progress > max)
                    {
                        progress = max;
                        AutoSteerParamPGainHighEditText.Value = progress;
                    }

                    AutoSteerPGainHighSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerParamPGainEditText)
                {
                    // Mirror of the rule above from the other side: P may not drop below the high
                    // P value, so with high P at 30, typing 20 into P becomes 30.
                    int min = (int)AutoSteerParamPGainHighEditText.Value;
                    if (progress < min)
                    {
                        progress = min;
                        AutoSteerParamPGainEditText.Value = progress;
                    }

                    AutoSteerPGainSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerParamIGainHighEditText)
                {
                    int max = (int)AutoSteerParamIGainEditText.Value;
                    if (progress > max)
                    {
                        progress = max;
                        AutoSteerParamIGainHighEditText.Value = progress;
                    }

                    AutoSteerIGainHighSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerParamIGainEditText)
                {
                    int min = (int)AutoSteerParamIGainHighEditText.Value;
                    if (progress < min)
                    {
                        progress = min;
                        AutoSteerParamIGainEditText.Value = progress;
                    }

                    AutoSteerIGainSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerParamDGainEditText)
                {
                    // The D gain, both override thresholds and the turning gain have no partner
                    // value, so they are mirrored to their bars without any clamping here.
                    AutoSteerDGainSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerKeyaOverrideThresholdEditText)
                {
                    AutoSteerKeyaOverrideThresholdSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerHxgnOverrideThresholdEditText)
                {
                    AutoSteerHxgnOverrideThresholdSeekbar.Progress = progress;
                }
                else if (editText == AutoSteerTurningGainEditText)
                {
                    AutoSteerTurningGainSeekbar.Progress = progress;
                }

                // The flag is cleared only after the save, so a seekbar release that happens
                // during the save is still ignored.
                SaveAutoSteerValue();
                AutoSteerSeekbarPreventFeedback = false;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        // シークバー増減
        private void AutoSteerInDecreaseSeekbar(object sender, EventArgs e)
        {
            // One click handler serves every plus and minus button; the sender is matched against
            // each button in turn and moves its bar by one step within 0..100. Only this bar and
            // its field change. The handler neither saves nor sets AutoSteerSeekbarPreventFeedback
            // itself.
            int current;

            // 最高Pgain
            if (sender == AutoSteerPGainHighIncrease)
            {
                // With `?.`, a null seekbar makes the lifted comparison false, so the press is
                // ignored. At 100 an increase also does nothing; from 99 it goes to 100.
                if (AutoSteerPGainHighSeekbar?.Progress < 100)
                {
                    current = AutoSteerPGainHighSeekbar.Progress;
                    AutoSteerPGainHighSeekbar.Progress = current + 1;
                    // The field is filled from Progress as read back, so it shows the value the
                    // bar accepted rather than the computed current + 1.
                    AutoSteerParamPGainHighEditText.Value = AutoSteerPGainHighSeekbar.Progress;
                }
            }
            if (sender == AutoSteerPGainHighDecrease)
            {
                // Decrease stops at 0; from 1 it goes to 0, and at 0 the press is ignored.
                if (0 < AutoSteerPGainHighSeekbar?.Progress)
                {
                    current = AutoSteerPGainHighSeekbar.Progress;
                    AutoSteerPGainHighSeekbar.Progress = current - 1;
                    AutoSteerParamPGainHighEditText.Value = AutoSteerPGainHighSeekbar.Progress;
                }
            }

            // 最低Pgain
            if (sender == AutoSteerPGainIncrease)
            {
                // Unlike the text path, these buttons do not compare P with the high P value, so
                // stepping P down here can leave it below the high value.
                if (AutoSteerPGainSeekbar?.Progress < 100)
                {
                    current = AutoSteerPGainSeekbar.Progress;
                    AutoSteerPGainSeekbar.Progress = current + 1;
                    AutoSteerParamPGainEditText.Value = AutoSteerPGainSeekbar.Progress;
                }
            }
            if (sender == AutoSteerPGainDecrease)
            {
                if (0 < AutoSteerPGainSeekbar?.Progress)
                {
                    current = AutoSteerPGainSeekbar.Progress;
                    AutoSteerPGainSeekbar.Progress = current - 1;
                    AutoSteerParamPGainEditText.Value = AutoSteerPGainSeekbar.Progress;
                }
            }

            // 最高Igain
            if (sender == AutoSteerIGainHighIncrease)
            {
                if (AutoSteerIGainHighSeekbar?.Progress < 100)
                {
                    current = AutoSteerIGainHighSeekbar.Progress;
                    AutoSteerIGainHighSeekbar.Progress = current + 1;
                    AutoSteerParamIGainHighEditText.Value = AutoSteerIGainHighSeekbar.Progress;
                }
            }
            if (sender == AutoSteerIGainHighDecrease)
            {
                if (0 < AutoSteerIGainHighSeekbar?.Progress)
                {
                    current = AutoSteerIGainHighSeekbar.Progress;
                    AutoSteerIGainHighSeekbar.Progress = current - 1;
                    AutoSteerParamIGainHighEditText.Value = AutoSteerIGainHighSeekbar.Progress;
                }
            }

            // 最低Igain
            if (sender == AutoSteerIGainIncrease)
            {
                if (AutoSteerIGainSeekbar?.Progress < 100)
                {
                    current = AutoSteerIGainSeekbar.Progress;
                    AutoSteerIGainSeekbar.Progress = current + 1;
                    AutoSteerParamIGainEditText.Value = AutoSteerIGainSeekbar.Progress;
                }
            }
            if (sender == AutoSteerIGainDecrease)
            {
                if (0 < AutoSteerIGainSeekbar?.Progress)
                {
                    current = AutoSteerIGainSeekbar.Progress;
                    AutoSteerIGainSeekbar.Progress = current - 1;
                    AutoSteerParamIGainEditText.Value = AutoSteerIGainSeekbar.Progress;
                }
            }

            // Dgain
            if (sender == AutoSteerDGainIncrease)
            {
                // The D gain has no partner, so the only limits are the 0 and 100 bounds.
                if (AutoSteerDGainSeekbar?.Progress < 100)
                {
                    current = AutoSteerDGainSeekbar.Progress;
                    AutoSteerDGainSeekbar.Progress = current + 1;
                    AutoSteerParamDGainEditText.Value = AutoSteerDGainSeekbar.Progress;
                }
            }
            if (sender == AutoSteerDGainDecrease)
            {
                if (0 < AutoSteerDGainSeekbar?.Progress)
                {
                    current = AutoSteerDGainSeekbar.Progress;
                    AutoSteerDGainSeekbar.Progress = current - 1;
                    AutoSteerParamDGainEditText.Value = AutoSteerDGainSeekbar.Progress;
                }
            }

            // キーアvsGNSSオーバーライドが効き始める速さ閾値
            if (sender == AutoSteerKeyaOverrideThresholdIncrease)
            {
                // For both override thresholds, the bar position is the threshold itself, since
                // the position and value conversions use them one-to-one.
                if (AutoSteerKeyaOverrideThresholdSeekbar?.Progress < 100)
                {
                    current = AutoSteerKeyaOverrideThresholdSeekbar.Progress;
                    AutoSteerKeyaOverrideThresholdSeekbar.Progress = current + 1;
                    AutoSteerKeyaOverrideThresholdEditText.Value = AutoSteerKeyaOverrideThresholdSeekbar.Progress;
                }
            }
            if (sender == AutoSteerKeyaOverrideThresholdDecrease)
            {
                if (0 < AutoSteerKeyaOverrideThresholdSeekbar?.Progress)
                {
                    current = AutoSteerKeyaOverrideThresholdSeekbar.Progress;
                    AutoSteerKeyaOverrideThresholdSeekbar.Progress = current - 1;
                    AutoSteerKeyaOverrideThresholdEditText.Value = AutoSteerKeyaOverrideThresholdSeekbar.Progress;
                }
            }

            // ハンドルvsGNSSオーバーライドが効き始める速さ閾値
            if (sender == AutoSteerHxgnOverrideThresholdIncrease)
            {
                // Same one-step, 0..100 handling as the other override threshold.
                if (AutoSteerHxgnOverrideThresholdSeekbar?.Progress < 100)
                {
                    current = AutoSteerHxgnOverrideThresholdSeekbar.Progress;
                    AutoSteerHxgnOverrideThresholdSeekbar.Progress = current + 1;
                    AutoSteerHxgnOverrideThresholdEditText.Value = AutoSteerHxgnOverrideThresholdSeekbar.Progress;
                }
            }
            if (sender == AutoSteerHxgnOverrideThresholdDecrease)
            {
                if (0 < AutoSteerHxgnOverrideThresholdSeekbar?.Progress)
                {
                    current = AutoSteerHxgnOverrideThresholdSeekbar.Progress;
                    AutoSteerHxgnOverrideThresholdSeekbar.Progress = current - 1;
                    AutoSteerHxgnOverrideThresholdEditText.Value = AutoSteerHxgnOverrideThresholdSeekbar.Progress;
                }
            }

            // 旋回時のゲイン調整
            if (sender == AutoSteerTurningGainIncrease)
            {
                // One turning gain step is 0.05 in stored value, because
                // AutoSteerCalculateSeekbarValue maps positions 0..100 onto 0..5.
                if (AutoSteerTurningGainSeekbar?.Progress < 100)
                {
                    current = AutoSteerTurningGainSeekbar.Progress;
                    AutoSteerTurningGainSeekbar.Progress = current + 1;
                    AutoSteerTurningGainEditText.Value = AutoSteerTurningGainSeekbar.Progress;
                }
            }
            if (sender == AutoSteerTurningGainDecrease)
            {
                if (0 < AutoSteerTurningGainSeekbar?.Progress)
                {
                    current = AutoSteerTurningGainSeekbar.Progress;
                    AutoSteerTurningGainSeekbar.Progress = current - 1;
                    AutoSteerTurningGainEditText.Value = AutoSteerTurningGainSeekbar.Progress;
                }
            }
        }

        private void AutoSteerSeekBarStopTrackingTouch(object sender, EventArgs e)
        {
            // While the text path holds the flag, a seekbar release is ignored. Otherwise the flag
            // is raised for this handler's own write-back and save, then cleared.
            if (AutoSteerSeekbarPreventFeedback == false)
            {
                AutoSteerSeekbarPreventFeedback = true;
                if (sender == AutoSteerPGainHighSeekbar)
                {
                    AutoSteerParamPGainHighEditText.Value = AutoSteerPGainHighSeekbar.Progress;
                }
                else if (sender == AutoSteerPGainSeekbar)
                {
                    AutoSteerParamPGainEditText.Value = AutoSteerPGainSeekbar.Progress;
                }
                else if (sender == AutoSteerIGainHighSeekbar)
                {
                    AutoSteerParamIGainHighEditText.Value = AutoSteerIGainHighSeekbar.Progress;
                }
                else if (sender == AutoSteerIGainSeekbar)
                {
                    AutoSteerParamIGainEditText.Value = AutoSteerIGainSeekbar.Progress;
                }
                else if (sender == AutoSteerDGainSeekbar)
                {
                    AutoSteerParamDGainEditText.Value = AutoSteerDGainSeekbar.Progress;
                }
                else if (sender == AutoSteerKeyaOverrideThresholdSeekbar)
                {
                    AutoSteerKeyaOverrideThresholdEditText.Value = AutoSteerKeyaOverrideThresholdSeekbar.Progress;
                }
                else if (sender == AutoSteerHxgnOverrideThresholdSeekbar)
                {
                    AutoSteerHxgnOverrideThresholdEditText.Value = AutoSteerHxgnOverrideThresholdSeekbar.Progress;
                }
                else if (sender == AutoSteerTurningGainSeekbar)
                {
                    AutoSteerTurningGainEditText.Value = AutoSteerTurningGainSeekbar.Progress;
                }

                // One save runs after the matching field has been updated, even if the sender
                // matched none of the bars.
                SaveAutoSteerValue();
                AutoSteerSeekbarPreventFeedback = false;
            }
        }

        /// <summary>
        /// Parses the text as an integer and clamps it to 0..100, rewriting the text when it was
        /// out of range. For example, "150" becomes 100 and "-5" becomes 0. int.Parse throws on
        /// empty or non-integer text such as "1.5", and nothing here catches that.
        /// </summary>
        private float AutoSteerRoundMinMaxRatio(EditText editText)
        {
            int min = 0;
            int max = 0;
            int value = int.Parse(editText.Text);

            min = 0;
            max = 100;

            if (max < value)
            {
                value = max;
                editText.Text = string.Format("{0:0}", value);
            }
            if (min > value)
            {
                value = min;
                editText.Text = string.Format("{0:0}", value);
            }

            return value;
        }

        private void AutoSteerClearErrorMassage(ExtendedEditText editText)
        {
        }

        private bool AutoSteerValidateEmpty(ExtendedEditText editText)
        {
            return true;
        }

        private bool AutoSteerValidateNumber(ExtendedEditText editText)
        {
            return true;
        }

        private bool AutoSteerValidateValue(ExtendedEditText editText)
        {
            float f = Aid.Utility.I18NUtility.ParseAsFloat(editText.Text);

            return true;
        }

        //シークバー位置
        private int[] AutoSteerCalculateSeekBarPosition(
            double pgainHigh,
            double pgain,
            double igainHigh,
            double igain,
            double dgain,
            double over1,
            double over2,
            double tgain
            )
        {
            int pseekHighPosition = (int)Math.Round((Aid.Utility.Calc.TrimValue<double>(pgainHigh, 0, 5.0) / 5) * 100);
            int pseekPosition = (int)Math.Round((Aid.Utility.Calc.TrimValue<double>(pgain, 0, 5.0) / 5) * 100);
            int iseekHighPosition = (int)Math.Round((Aid.Utility.Calc.TrimValue<double>(igainHigh, 0, 1.0) / 1) * 100);
            int iseekPosition = (int)Math.Round((Aid.Utility.Calc.TrimValue<double>(igain, 0, 1.0) / 1) * 100);
            int dseekPosition = (int)Math.Round((Aid.Utility.Calc.TrimValue<double>(dgain, 0, 1.0) / 1) * 100);
            // Override thresholds are trimmed to 0..100 and cast, which truncates rather than
            // rounds: a trimmed 37.9 gives 37.
            int oseekPosition1 = (int)Aid.Utility.Calc.TrimValue<double>(over1, 0, 100);
            int oseekPosition2 = (int)Aid.Utility.Calc.TrimValue<double>(over2, 0, 100);
            int tseekPosition = (int)Math.Round((Aid.Utility.Calc.TrimValue<double>(tgain, 0, 5.0) / 5) * 100);

            // Array order is high P, P, high I, I, D, override 1, override 2, turning. Callers
            // index by this order, and it matches the parameter order of
            // AutoSteerCalculateSeekbarValue.
            return new int[] { pseekHighPosition, pseekPosition, iseekHighPosition, iseekPosition, dseekPosition, oseekPosition1, oseekPosition2, tseekPosition };
        }

        //シークバー値
        private double[] AutoSteerCalculateSeekbarValue(
            int pseekHighPosition,
            int pseekPosition,
            int iseekStartPosition,
            int iseekPosition,
            int dseekPosition,
            int oseekPosition1,
            int oseekPosition2,
            int tseekPosition
            )
        {
            double pv = (pseekHighPosition / 100d) * 5;
            double p = (pseekPosition / 100d) * 5;
            double iss = (iseekStartPosition / 100d);
            double i = (iseekPosition / 100d);
            double d = (dseekPosition / 100d);
            double o = oseekPosition1;
            double os = oseekPosition2;
            double t = (tseekPosition / 100d) * 5;

            return new double[] { pv, p, iss, i, d, o, os, t};
        }

        /// <summary>
        /// This single list instance is given to the broadcast receiver and later to the
        /// RecyclerView adapter. SetBluetoothDeviceValue clears it rather than replacing it, so
        /// every holder keeps seeing the same contents.
        /// </summary>
        private List<BluetoothDeviceData> BluetoothDeviceDataList
        {
            get;
            set;
        }

        private TextView BluetoothDeviceEmptyStateTextView
        {
            get;
            set;
        }

        private RecyclerView BluetoothDeviceRecyclerView
        {
            get;
            set;
        }

        /// <summary>
        /// The adapter's SelectedKey holds the Bluetooth address of the chosen row; row clicks feed
        /// that address into BluetoothDeviceSelect.
        /// </summary>
        private BluetoothDeviceRecyclerViewAdapter _BluetoothDeviceRecyclerViewAdapter
        {
            get;
            set;
        }

        private Button BluetoothDeviceScanButton
        {
            get;
            set;
        }

        private void InitBluetoothDeviceView()
        {
            // All Bluetooth views are looked up inside the ViewFlipperBluetoothDevice page, so
            // that page must already be inflated when this runs.
            NestedScrollView activeChild = ViewFlipperBluetoothDevice;

            BluetoothDeviceDataList = new List<BluetoothDeviceData>();

            // 未接続時の説明文
            BluetoothDeviceEmptyStateTextView = activeChild.FindViewById<TextView>(Resource.Id.setting_bluetooth_description);

            // Bluetoothデバイスリスト
            _BluetoothDeviceRecyclerViewAdapter = new BluetoothDeviceRecyclerViewAdapter(NaviFormActivity, NaviService);
            _BluetoothDeviceRecyclerViewAdapter.Click += (sender, e) =>
            {
                BluetoothDeviceSelect(e.Address);
            };

            BluetoothDeviceRecyclerView = activeChild.FindViewById<RecyclerView>(Resource.Id.setting_bluetooth_devicelist);
            // Nested scrolling is disabled so the list scrolls with the surrounding
            // NestedScrollView instead of on its own.
            BluetoothDeviceRecyclerView.NestedScrollingEnabled = false;
            BluetoothDeviceRecyclerView.SetLayoutManager(new LinearLayoutManager(NaviFormActivity));
            BluetoothDeviceRecyclerView.SetAdapter(_BluetoothDeviceRecyclerViewAdapter);

            // スキャンボタン
            BluetoothDeviceScanButton = activeChild.FindViewById<Button>(Resource.Id.setting_bluetooth_scan);
            BluetoothDeviceScanButton.Click += (sender, e) =>
            {
                BluetoothDeviceDiscovery();
            };

            // Bluetoothデバイスの状態監視を開始
            _BluetoothBroadcastReceiver = new BluetoothBroadcastReceiver(this, NaviService, this._BluetoothDeviceRecyclerViewAdapter, this.BluetoothDeviceDataList, this.BluetoothDeviceEmptyStateTextView);

            // The same receiver is registered three times, once per filter, so device-found,
            // discovery-finished and bond-state-changed broadcasts all reach the one object that
            // shares the list, adapter and empty-state text.
            var device = new Android.Content.IntentFilter("android.bluetooth.device.action.FOUND");
            NaviFormActivity.RegisterReceiver(this._BluetoothBroadcastReceiver, device);

            var discoveryFinished = new Android.Content.IntentFilter(Android.Bluetooth.BluetoothAdapter.ActionDiscoveryFinished);
            NaviFormActivity.RegisterReceiver(this._BluetoothBroadcastReceiver, discoveryFinished);

            var bondState = new Android.Content.IntentFilter(Android.Bluetooth.BluetoothDevice.ActionBondStateChanged);
            NaviFormActivity.RegisterReceiver(this._BluetoothBroadcastReceiver, bondState);

            // Below API 31 the static DefaultAdapter is used; from 31 the adapter comes from
            // BluetoothManager instead. Either route can give null on hardware without Bluetooth,
            // and the methods below check for that.
            if ((int)Android.OS.Build.VERSION.SdkInt < 31)
            {
                //API31未満ならば変わらない
                this.BluetoothAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            }
            else
            {
                //API31以上ならば非推奨処理を回避しに行く

                Android.Bluetooth.BluetoothManager bm = (Android.Bluetooth.BluetoothManager)NaviFormActivity.GetSystemService("bluetooth");
                this.BluetoothAdapter = bm.Adapter;
            }

        }

        private void SetBluetoothDeviceValue()
        {
            // Only the six Bluetooth-based GNSS sources proceed; for any other source, the list,
            // the selection and the views are left untouched.
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Bluetooth && NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.MosaicH2 &&
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.GMini && NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.GMiniRSeries &&
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.GdualSeries && NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.GPlusSeries)
            {
                return;
            }

            //ペアリング済みBluetoothデバイスリストを作る
            BluetoothDeviceDataList.Clear();
            // The list is cleared before the adapter check. Without an adapter it therefore ends
            // empty, the description is shown, and discovery returns at once.
            if (BluetoothAdapter != null)
            {
                System.Collections.Generic.ICollection<Android.Bluetooth.BluetoothDevice> paireddevice = BluetoothAdapter.BondedDevices;
                if (paireddevice != null && paireddevice.Count > 0)
                {
                    foreach (Android.Bluetooth.BluetoothDevice deviceBt in paireddevice)
                    {

                        // Bonded devices without a name are skipped, since the series filters
                        // below test the name.
                        if (deviceBt.Name != null)
                        {
                            bool InstanceAdded = false;
                            // Deduplication is by address. The loop scans the whole list rather
                            // than stopping at the first match, and a device already present is
                            // neither re-added nor re-checked for selection.
                            foreach (var f in BluetoothDeviceDataList)
                            {
                                if (f.Address == deviceBt.Address)
                                {
                                    InstanceAdded = true;
                                }
                            }
                            if (InstanceAdded == false)
                            {
                                // The G-series sources keep only names that pass their prefix
                                // test. Plain Bluetooth and MosaicH2 accept any named bonded
                                // device.
                                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                                {
                                    case GnssSourceEnum.GPlusSeries:
                                        if (Bluetooth.BluetoothPrefix.IsGPlus(deviceBt.Name) == true)
                                        {
                                            BluetoothDeviceDataList.Add(new BluetoothDeviceData(deviceBt.Name, deviceBt.Address));
                                        }
                                        break;
                                    case GnssSourceEnum.GdualSeries:
                                        if (Bluetooth.BluetoothPrefix.IsG2Series(deviceBt.Name) == true)
                                        {
                                            BluetoothDeviceDataList.Add(new BluetoothDeviceData(deviceBt.Name, deviceBt.Address));
                                        }
                                        break;
                                    case GnssSourceEnum.GMini:
                                        if (Bluetooth.BluetoothPrefix.IsGMini(deviceBt.Name) == true)
                                        {
                                            BluetoothDeviceDataList.Add(new BluetoothDeviceData(deviceBt.Name, deviceBt.Address));
                                        }
                                        break;
                                    case GnssSourceEnum.GMiniRSeries:
                                        if (Bluetooth.BluetoothPrefix.IsGMiniRSeries(deviceBt.Name) == true)
                                        {
                                            BluetoothDeviceDataList.Add(new BluetoothDeviceData(deviceBt.Name, deviceBt.Address));
                                        }
                                        break;
                                    case GnssSourceEnum.Bluetooth:
                                        BluetoothDeviceDataList.Add(new BluetoothDeviceData(deviceBt.Name, deviceBt.Address));
                                        break;
                                    case GnssSourceEnum.MosaicH2:
                                        BluetoothDeviceDataList.Add(new BluetoothDeviceData(deviceBt.Name, deviceBt.Address));
                                        break;
                                }

                                // The saved address becomes the selection as soon as a named
                                // bonded device carries it, even if the prefix filter above left
                                // that device out of the list.
                                if (NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress == deviceBt.Address)
                                {
                                    this._BluetoothDeviceRecyclerViewAdapter.SelectedKey = deviceBt.Address;
                                }
                            }
                        }
                    }
                }
            }

            if (BluetoothDeviceDataList.Count > 0)
            {
                //リストが空ではないので、「未接続の説明文」を非表示にする
                this.BluetoothDeviceEmptyStateTextView.Visibility = ViewStates.Gone;

                // A single listed device is selected automatically, replacing any saved selection.
                // For example, if saved device A fails the filter and only B passes, B is
                // selected.
                if (this.BluetoothDeviceDataList.Count == 1)
                {
                    //ペアリング済みBluetoothデバイスが1つしか無いならオートフォーカス
                    _BluetoothDeviceRecyclerViewAdapter.SelectedKey = this.BluetoothDeviceDataList[0].Address;
                }
            }
            else
            {
                //リストが空なので、「未接続の説明文」を表示する
                this.BluetoothDeviceEmptyStateTextView.Visibility = ViewStates.Visible;
                // スキャン開始
                BluetoothDeviceDiscovery();
            }

            // 選択中のBluetoothデバイスを改めて選択する
            BluetoothDeviceSelect(this._BluetoothDeviceRecyclerViewAdapter.SelectedKey);

            // The adapter gets the refilled list and redraws only here, after the selection has
            // been re-applied.
            _BluetoothDeviceRecyclerViewAdapter.BluetoothDeviceDataList = BluetoothDeviceDataList;
            _BluetoothDeviceRecyclerViewAdapter.NotifyDataSetChanged();
        }

        private void BluetoothDeviceDiscovery()
        {
            //Bluetoothのスキャンを開始する

            // Bluetoothアダプタの無い端末ではスキャンしない
            if (BluetoothAdapter == null)
            {
                return;
            }
            // A scan already in progress is cancelled and restarted, so each press begins a fresh
            // discovery.
            if (BluetoothAdapter.IsDiscovering)
            {
                BluetoothAdapter.CancelDiscovery();
            }
            BluetoothAdapter.StartDiscovery();

            // The toast appears whenever an adapter exists, since the boolean returned by
            // StartDiscovery is not checked.
            NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.bluetooth_start_search_bluetooth_device));
        }
    }
}

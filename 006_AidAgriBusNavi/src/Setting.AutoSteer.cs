/*
 * Loads the stored auto-steer settings into the settings screen's widgets, and turns the screen's
 * spinner and radio selections back into setting enums. SetAutoSteerValue first detaches the
 * change handlers with DisableAutoSteerEventHandler. It then fills the option lists, maps each
 * stored enum to a list index, writes the numeric fields and seek bars and updates visibility, and
 * only then re-enables the handlers, so filling the form is not handled as user edits. The
 * Current... properties do the reverse mapping, from the stored index fields and the radio group.
 * The steer type list gains two extra entries when AutoDriveEnabled is set, and both directions of
 * the mapping check that flag.
 */
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Aid.AgriBusCore;
using Google.Android.Material.Snackbar;
using static Aid.AgriBusNavi.Setting;

namespace Aid.AgriBusNavi
{
    public partial class Setting : INumberOfSections, ISectionWidthChangedListener
    {
        /// <summary>
        /// Unsubscribes every handler listed here (spinners, numeric and seek-bar edit texts,
        /// seek-bar touch release and switches) so that the programmatic writes in
        /// SetAutoSteerValue do not fire them. Removing a delegate that is not subscribed leaves a
        /// C# event unchanged, so this is harmless even before the first subscription.
        /// </summary>
        private void DisableAutoSteerEventHandler()
        {
            AutoDriveModuleVersionSpinner.ItemSelected -= AutoSteer_ModuleVersionSpinner_ItemSelected;
            AutoSteerTypeSpinner.ItemSelected -= AutoSteer_TypeSpinner_ItemSelected;
            AutoSteerRefPointTypeSpinner.ItemSelected -= AutoSteer_RefPointTypeSpinner_ItemSelected;
            AutoSteerWheelBaseEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            AutoSteerSightPointOffsetEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            AutoSteerMaxSteeringAngleOnWorkingEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            AutoSteerForecastingTimeEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            AutoSteerDeadZoneEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            // Center offset is detached from AutoSteer_EditText_AfterTextChanged, a different
            // handler from the one used by the other numeric edit texts above.
            AutoSteerCenterOffsetEditText.AfterTextChanged -= AutoSteer_EditText_AfterTextChanged;

            // Edit texts paired with a seek bar share one AfterTextChanged handler, and every seek
            // bar's touch-release event shares another; both halves of each pair are detached here
            // together.
            AutoSteerParamPGainHighEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerParamPGainEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerParamIGainHighEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerParamIGainEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerParamDGainEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerKeyaOverrideThresholdEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerHxgnOverrideThresholdEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerPGainHighSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerPGainSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerIGainHighSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerIGainSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerDGainSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerKeyaOverrideThresholdSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerHxgnOverrideThresholdSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;

            AutoSteerHxgnMotorGainRadioGroup.CheckedChange -= AutoSteer_HxgnMotorGainRadioGroup_CheckedChange;
            AutoSteerVariableRateParamsSwitch.CheckedChange -= AutoSteer_VariableRateParamSwitch_CheckedChange;

            // Turning fields mix both kinds: radius and skip path use the numeric handler, while
            // turning gain uses the edit-text and seek-bar pair handlers.
            AutoSteerTurningRadiusEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            AutoSteerTurningSkipPathEditText.AfterTextChanged -= AutoSteer_NumericalEditText_AfterTextChanged;
            AutoSteerTurningGainEditText.AfterTextChanged -= AutoSteer_EditTextForSeekbar_AfterTextChanged;
            AutoSteerTurningGainSeekbar.StopTrackingTouch -= AutoSteerSeekBarStopTrackingTouch;
            AutoSteerCenterAutoAdjustmentSwitch.CheckedChange -= AutoSteer_CenterAutoAdjustmentSwitch_CheckedChange;
            AutoSteerCenterAutoSetAtStarted.CheckedChange -= AutoSter_CenterAutoSetAtStartedSwitch_CheckedChange;
            AutoSteerMaxSteeringAngleAutoAdjustment.CheckedChange -= AutoSteer_AutoSteerMaxSteeringAngleAutoAdjustmentSwitch_CheckedChange;
        }

        /// <summary>
        /// Fills every auto-steer widget from NaviService.NaviSettings.CurrentAutoSteerSetting.
        /// Order matters: handlers are detached first, adapters are assigned before SetSelection so
        /// the indexes exist, values are then written, visibility is recalculated, and handlers are
        /// reattached last. The ...CheckedItemId fields set here are the same fields the Current...
        /// properties read back.
        /// </summary>
        private void SetAutoSteerValue()
        {
            DisableAutoSteerEventHandler();

            //AutoDrive機能モジュールバージョンのオプション選択肢初期化
            AutoDriveModuleVersionSpinnerSelectPattern = new string[] {
                AutoDriveModuleVersionSpinnerSelectPattern20221110s,
                AutoDriveModuleVersionSpinnerSelectPattern20221111b
            };

            // Each spinner gets an ArrayAdapter over its pattern array, and the array position is
            // the index used by the switch statements below. Reordering an array therefore means
            // changing both the load mapping here and the matching Current... getter.
            var adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.support_simple_spinner_dropdown_item, AutoDriveModuleVersionSpinnerSelectPattern);
            AutoDriveModuleVersionSpinner.Adapter = adapter;

            //Hexagonのオプション選択肢初期化
            if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
            {
                // With AutoDriveEnabled the list has eight entries. The last two, at indexes 6 and
                // 7, exist only in this branch, which is why both the index mapping below and
                // CurrentAutoDriveType test the same flag.
                AutoSteerTypeSpinnerSelectPattern = new string[] {
                    AutoSteerTypeSpinnerSelectPatternNone,
                    AutoSteerTypeSpinnerSelectPatternHexagon,
                    AutoSteerTypeSpinnerSelectPatternKeyaRevA,
                    AutoSteerTypeSpinnerSelectPatternKeyaRevB,
                    AutoSteerTypeSpinnerSelectPatternIsoDanfoss,
                    AutoSteerTypeSpinnerSelectPatternMam,
                    "K-ROBOT",
                    "Y-ROBOT",
                };
            }
            else
            {
                // Without AutoDriveEnabled the list stops at index 5, so any stored type that
                // would need index 6 or 7 must be shown as index 0.
                AutoSteerTypeSpinnerSelectPattern = new string[] {
                    AutoSteerTypeSpinnerSelectPatternNone,
                    AutoSteerTypeSpinnerSelectPatternHexagon,
                    AutoSteerTypeSpinnerSelectPatternKeyaRevA,
                    AutoSteerTypeSpinnerSelectPatternKeyaRevB,
                    AutoSteerTypeSpinnerSelectPatternIsoDanfoss,
                    AutoSteerTypeSpinnerSelectPatternMam

                };
            }
            // The adapter variable is reused, but each assignment creates a new adapter, so no two
            // spinners share one.
            adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.support_simple_spinner_dropdown_item, AutoSteerTypeSpinnerSelectPattern);
            AutoSteerTypeSpinner.Adapter = adapter;

            //操舵制御タイプのオプション初期化
            AutoSteerControlTypeSpinnerSelectPattern = new string[] {
                AutoSteerControlTypeSpinnerSelectPatternSteerAngleBase,
                AutoSteerControlTypeSpinnerSelectPatternGyroFeedback,
            };
            adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.support_simple_spinner_dropdown_item, AutoSteerControlTypeSpinnerSelectPattern);
            AutoSteerControlTypeSpinner.Adapter = adapter;

            AutoSteerRefPointTypeSpinnerSelectPattern = new string[] {
                AutoSteerRefPointTypeSpinnerSelectPatternTractor,
                AutoSteerRefPointTypeSpinnerSelectPatternImplement,
            };
            adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.support_simple_spinner_dropdown_item, AutoSteerRefPointTypeSpinnerSelectPattern);
            AutoSteerRefPointTypeSpinner.Adapter = adapter;


            //Spinnerの選択肢IDを特定
            switch (NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveModuleVersion)
            {
                // Stored none selects the first entry and the second enum value selects the
                // second; any other stored value also lands on index 1. Reading back,
                // CurrentAutoDriveModuleVersion turns index 1 into that second value, so an
                // unrecognized stored version becomes it once the form is read, while an
                // out-of-range index reads as none.
                case AutoDriveModuleVersionEnum.none:
                    AutoDriveModuleVersionSpinnerCheckedItemId = 0;
                    break;
                case AutoDriveModuleVersionEnum.v20221111b:
                    AutoDriveModuleVersionSpinnerCheckedItemId = 1;
                    break;
                default:
                    AutoDriveModuleVersionSpinnerCheckedItemId = 1;
                    break;
            }
            switch (NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveType)
            {
                // Indexes 0 to 5 follow the order of the first six entries, which both pattern
                // arrays share, so they are valid whichever list was built.
                case AutoDriveSteerTypeEnum.None:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 0;
                        break;
                    }
                case AutoDriveSteerTypeEnum.Hexagon:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 1;
                        break;
                    }
                case AutoDriveSteerTypeEnum.KeyaRevA:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 2;
                        break;
                    }
                case AutoDriveSteerTypeEnum.KeyaRevB:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 3;
                        break;
                    }
                case AutoDriveSteerTypeEnum.IsoDanfoss:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 4;
                        break;
                    }
                case AutoDriveSteerTypeEnum.Mam:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 5;
                        break;
                    }
                // This type sits at index 6 only in the longer list. With AutoDriveEnabled false
                // the spinner holds six items, so index 0 (None) is selected instead. For example,
                // this stored value with the flag off shows None, and CurrentAutoDriveType then
                // also returns None rather than the stored type.
                case AutoDriveSteerTypeEnum.KubotaRobot:
                    {
                        //Hexagonがオフの場合はdefaultで処理
                        if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
                        {
                            AutoSteerTypeSpinnerCheckedItemId = 6;
                        }
                        else
                        {
                            AutoSteerTypeSpinnerCheckedItemId = 0;
                        }
                        break;
                    }
                // Same rule as the previous case, for index 7 of the eight-entry list.
                case AutoDriveSteerTypeEnum.YamahaRobot:
                    {
                        //Hexagonがオフの場合はdefaultで処理
                        if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
                        {
                            AutoSteerTypeSpinnerCheckedItemId = 7;
                        }
                        else
                        {
                            AutoSteerTypeSpinnerCheckedItemId = 0;
                        }
                        break;
                    }
                // Any enum value not listed falls back to index 0, the None entry present in both
                // lists.
                default:
                    {
                        AutoSteerTypeSpinnerCheckedItemId = 0;
                        break;
                    }
            }
            // Stored SteerAngleBase maps to index 0 and GyroFeedback to 1, and any other value
            // falls back to 1. CurrentSteerContolType instead maps an unknown index to
            // SteerAngleBase, so the two directions use different fallbacks.
            switch (NaviService.NaviSettings.CurrentAutoSteerSetting.ControlType)
            {
                case AutoDriveSteerControlTypeEnum.SteerAngleBase:
                    AutoSteerControlTypeSpinnerCheckedItemId = 0;
                    break;
                case AutoDriveSteerControlTypeEnum.GyroFeedback:
                    AutoSteerControlTypeSpinnerCheckedItemId = 1;
                    break;
                default:
                    AutoSteerControlTypeSpinnerCheckedItemId = 1;
                    break;
            }


            // Reference point maps Tractor to 0 and Implement to 1, and an unknown value falls
            // back to Tractor, the same fallback the reverse getter uses.
            switch (NaviService.NaviSettings.CurrentAutoSteerSetting.RefPointType)
            {
                case AutoDriveRefPointTypeEnum.Tractor:
                    AutoSteerRefPointTypeSpinnerCheckedItemId = 0;
                    break;
                case AutoDriveRefPointTypeEnum.Implement:
                    AutoSteerRefPointTypeSpinnerCheckedItemId = 1;
                    break;
                default:
                    AutoSteerRefPointTypeSpinnerCheckedItemId = 0;
                    break;
            }

            // Selections are applied only after all four adapters are set, because SetSelection
            // indexes into the adapter's items.
            AutoDriveModuleVersionSpinner.SetSelection(AutoDriveModuleVersionSpinnerCheckedItemId);
            AutoSteerTypeSpinner.SetSelection(AutoSteerTypeSpinnerCheckedItemId);
            AutoSteerControlTypeSpinner.SetSelection(AutoSteerControlTypeSpinnerCheckedItemId);
            AutoSteerRefPointTypeSpinner.SetSelection(AutoSteerRefPointTypeSpinnerCheckedItemId);

            // Wheel base, sight point offset and turning radius pass through
            // NaviSettings.GetWidthAndIntervalFrom before display. Steering angle, forecasting
            // time and dead zone are shown as stored. Every result is narrowed to float for the
            // edit text's Value.
            AutoSteerWheelBaseEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(NaviService.NaviSettings.CurrentAutoSteerSetting.WheelBase);
            AutoSteerSightPointOffsetEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(NaviService.NaviSettings.CurrentAutoSteerSetting.SightPointOffset);
            AutoSteerMaxSteeringAngleOnWorkingEditText.Value = (float)NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking;
            AutoSteerForecastingTimeEditText.Value = (float)NaviService.NaviSettings.CurrentAutoSteerSetting.ForecastingTime;
            AutoSteerDeadZoneEditText.Value = (float)NaviService.NaviSettings.CurrentAutoSteerSetting.DeadZone;
            // Center offset is written as text with three decimal places, so 0.05 becomes "0.050",
            // and is then recoloured with the accent colour.
            AutoSteerCenterOffsetEditText.Text = string.Format("{0:0.000}", NaviService.NaviSettings.CurrentAutoSteerSetting.CenterOffset);
            AutoSteerCenterOffsetEditText.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(NaviFormActivity, Resource.Color.colorAccent));
            AutoSteerVariableRateParamsSwitch.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.VariableRateParams;
            AutoSteerTurningRadiusEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(NaviService.NaviSettings.CurrentAutoSteerSetting.TurningRadius);
            // Skip path is assigned without going through GetWidthAndIntervalFrom and without an
            // explicit cast.
            AutoSteerTurningSkipPathEditText.Value = NaviService.NaviSettings.CurrentAutoSteerSetting.TurningSkipPath;

            AutoSteerCenterAutoAdjustmentSwitch.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoAdjustment;
            AutoSteerCenterAutoSetAtStarted.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoSetAtStarted;
            AutoSteerMaxSteeringAngleAutoAdjustment.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleAutoAdjustment;

            // Converts the eight stored gain and threshold values to seek-bar positions in one
            // call. The returned list follows the argument order, from index 0 for the first gain
            // to index 7 for turning gain, and every assignment below relies on that order.
            var progressList = AutoSteerCalculateSeekBarPosition(
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamPGainHigh,
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamPGain,
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamIGainHigh,
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamIGain,
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamDGain,
                NaviService.NaviSettings.CurrentAutoSteerSetting.KeyaOverrideThreshold,
                NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold,
                NaviService.NaviSettings.CurrentAutoSteerSetting.TurningGain
                );
            AndroidX.Core.Content.ContextCompat.GetColorStateList(NaviFormActivity, Resource.Color.colorAccent);
            // The shared feedback flag is cleared on every load, so it is false whatever state an
            // earlier interaction left it in.
            AutoSteerSeekbarPreventFeedback = false;
            AutoSteerPGainHighSeekbar.Progress = progressList[0];
            AutoSteerPGainSeekbar.Progress = progressList[1];
            AutoSteerIGainHighSeekbar.Progress = progressList[2];
            AutoSteerIGainSeekbar.Progress = progressList[3];
            AutoSteerDGainSeekbar.Progress = progressList[4];
            AutoSteerKeyaOverrideThresholdSeekbar.Progress = progressList[5];
            AutoSteerHxgnOverrideThresholdSeekbar.Progress = progressList[6];
            AutoSteerTurningGainSeekbar.Progress = progressList[7];

            // Each paired edit text receives the same seek-bar position rather than the raw stored
            // gain, so both controls show one scale. For example, if progressList[1] is 40, both
            // the seek bar and its edit text hold 40.
            AutoSteerParamPGainHighEditText.Value = progressList[0];
            AutoSteerParamPGainEditText.Value = progressList[1];
            AutoSteerParamIGainHighEditText.Value = progressList[2];
            AutoSteerParamIGainEditText.Value = progressList[3];
            AutoSteerParamDGainEditText.Value = progressList[4];
            AutoSteerKeyaOverrideThresholdEditText.Value = progressList[5];
            AutoSteerHxgnOverrideThresholdEditText.Value = progressList[6];
            AutoSteerTurningGainEditText.Value = progressList[7];
            // Every stored value checks one radio button, and an unknown value checks Low.
            // CurrentHxgnMotorGainType, by contrast, reads an unmatched id as Normal.
            switch (NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnMotorGain)
            {
                case AutoDriveHxgnMotorGainTypeEnum.Low:
                    AutoSteerHxgnMotorGainLow.Checked = true;
                    break;
                case AutoDriveHxgnMotorGainTypeEnum.Normal:
                    AutoSteerHxgnMotorGainNormal.Checked = true;
                    break;
                case AutoDriveHxgnMotorGainTypeEnum.High:
                    AutoSteerHxgnMotorGainHigh.Checked = true;
                    break;
                default:
                    AutoSteerHxgnMotorGainLow.Checked = true;
                    break;
            }

            // Runs after all values are written and while the handlers are still detached.
            SetAutoSteerVisibility();

            //ハンドラを有効化
            EnableAutoSteerEventHandler();

        }

        /// <summary>
        /// Maps the stored module-version spinner index back to the enum: 0 gives none, 1 gives the
        /// second version value, and any other index falls back to none.
        /// </summary>
        private AutoDriveModuleVersionEnum CurrentAutoDriveModuleVersion
        {
            get
            {
                //HexagonModuleVersion
                AutoDriveModuleVersionEnum currentAutoDriveModuleVersionspinner;
                switch (AutoDriveModuleVersionSpinnerCheckedItemId)
                {
                    case 0:
                        currentAutoDriveModuleVersionspinner = AutoDriveModuleVersionEnum.none;
                        break;
                    case 1:
                        currentAutoDriveModuleVersionspinner = AutoDriveModuleVersionEnum.v20221111b;
                        break;
                    default:
                        currentAutoDriveModuleVersionspinner = AutoDriveModuleVersionEnum.none;
                        break;
                }
                return currentAutoDriveModuleVersionspinner;
            }

        }
        /// <summary>
        /// Reverses the type mapping in SetAutoSteerValue. Indexes 0 to 5 map directly in list
        /// order; 6 and 7 map to the two extra types only while AutoDriveEnabled is true, otherwise
        /// to None; any other index gives None. The flag is read at call time, so the result
        /// follows the current flag even if it changed after the list was built.
        /// </summary>
        private AutoDriveSteerTypeEnum CurrentAutoDriveType
        {
            get
            {
                //HexagonAutoSteer制御タイプスピナー
                AutoDriveSteerTypeEnum currentAutoDriveTypeeSpinner;
                switch (AutoSteerTypeSpinnerCheckedItemId)
                {
                    case 0:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.None;
                            break;
                        }
                    case 1:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.Hexagon;
                            break;
                        }
                    case 2:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.KeyaRevA;
                            break;
                        }
                    case 3:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.KeyaRevB;
                            break;
                        }
                    case 4:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.IsoDanfoss;
                            break;
                        }
                    case 5:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.Mam;
                            break;
                        }
                    // With the flag off the spinner is built without index 6, so None is returned.
                    case 6:
                        {
                            //Hexagonがオフの場合はdefaultで処理
                            if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
                            {
                                currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.KubotaRobot;
                            }
                            else
                            {
                                currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.None;
                            }
                            break;
                        }
                    case 7:
                        {
                            //Hexagonがオフの場合はdefaultで処理
                            if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
                            {
                                currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.YamahaRobot;
                            }
                            else
                            {
                                currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.None;
                            }
                            break;
                        }
                    default:
                        {
                            currentAutoDriveTypeeSpinner = AutoDriveSteerTypeEnum.None;
                            break;
                        }
                }
                return currentAutoDriveTypeeSpinner;
            }
        }
        /// <summary>
        /// Index 0 or any unknown index gives Tractor and 1 gives Implement, matching the load
        /// mapping in both directions.
        /// </summary>
        private AutoDriveRefPointTypeEnum CurrentAutoDriveRefPointType
        {
            get
            {
                //HexagonAutoSteer制御タイプスピナー
                AutoDriveRefPointTypeEnum currentAutoDriveRefPointTypeSpinner;
                switch (AutoSteerRefPointTypeSpinnerCheckedItemId)
                {
                    case 0:
                        currentAutoDriveRefPointTypeSpinner = AutoDriveRefPointTypeEnum.Tractor;
                        break;
                    case 1:
                        currentAutoDriveRefPointTypeSpinner = AutoDriveRefPointTypeEnum.Implement;
                        break;
                    default:
                        currentAutoDriveRefPointTypeSpinner = AutoDriveRefPointTypeEnum.Tractor;
                        break;
                }
                return currentAutoDriveRefPointTypeSpinner;
            }
        }

        /// <summary>
        /// Index 0 gives SteerAngleBase and 1 gives GyroFeedback. Unlike the load side, whose
        /// fallback is index 1, an out-of-range index here yields SteerAngleBase.
        /// </summary>
        private AutoDriveSteerControlTypeEnum CurrentSteerContolType
        {
            get
            {
                //HexagonAutoSteer制御タイプスピナー
                AutoDriveSteerControlTypeEnum currentSteerContolTypeSpinner;
                switch (AutoSteerControlTypeSpinnerCheckedItemId)
                {
                    case 0:
                        currentSteerContolTypeSpinner = AutoDriveSteerControlTypeEnum.SteerAngleBase;
                        break;
                    case 1:
                        currentSteerContolTypeSpinner = AutoDriveSteerControlTypeEnum.GyroFeedback;
                        break;
                    default:
                        currentSteerContolTypeSpinner = AutoDriveSteerControlTypeEnum.SteerAngleBase;
                        break;
                }
                return currentSteerContolTypeSpinner;
            }
        }

        /// <summary>
        /// Reads the radio group's checked button id directly instead of a stored index field, so
        /// it reflects the live widget state. Android's RadioGroup reports -1 when nothing is
        /// checked; that falls to the default and yields Normal.
        /// </summary>
        private AutoDriveHxgnMotorGainTypeEnum CurrentHxgnMotorGainType
        {
            get
            {
                //HexagonMotorGain制御タイプスピナー
                AutoDriveHxgnMotorGainTypeEnum currentHxgnMotorGainTypeSpinner;
                switch (AutoSteerHxgnMotorGainRadioGroup.CheckedRadioButtonId)
                {
                    case Resource.Id.AutoSteerHxgnMotorGainLow:
                        currentHxgnMotorGainTypeSpinner = AutoDriveHxgnMotorGainTypeEnum.Low;
                        break;
                    case Resource.Id.AutoSteerHxgnMotorGainNormal:
                        currentHxgnMotorGainTypeSpinner = AutoDriveHxgnMotorGainTypeEnum.Normal;
                        break;
                    case Resource.Id.AutoSteerHxgnMotorGainHigh:
                        currentHxgnMotorGainTypeSpinner = AutoDriveHxgnMotorGainTypeEnum.High;
                        break;
                    default:
                        currentHxgnMotorGainTypeSpinner = AutoDriveHxgnMotorGainTypeEnum.Normal;
                        break;
                }
                return currentHxgnMotorGainTypeSpinner;
            }
        }


    }
}

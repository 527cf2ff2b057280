/*
 * Binds several pages of the Setting screen to NaviService.NaviSettings: vehicle and
 * specific-point symbol size and transparency, the volume switch, five work-track switches, and
 * the work width, guidance interval and section controls. Each group follows the same cycle. An
 * Init method looks up its views, a Set method fills them from the settings, and change handlers
 * write values back. The Set methods unsubscribe their handlers while filling the controls and
 * subscribe them again afterwards, so loading values does not count as a user edit. For the symbol
 * group, VehicleSymbolSeekbarPreventFeedback stops the seekbar and edit-box handlers from echoing
 * changes into each other.
 */
using System;

namespace Aid.AgriBusNavi;

public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
{
    #region VehicleSymbol

    /// <summary>
    /// VehicleSymbolコントロール用のイベントハンドラを無効化する
    /// </summary>
    private void DisableVehicleSymbolEventHander() {
        // Detaches all eight symbol handlers, so the Set method can assign Progress and Value
        // without the text handler saving back into the settings halfway through loading.
        VehicleSymbolZoomRatioEditText.AfterTextChanged -= VehicleSymbol_EditText_AfterTextChanged;
        VehicleSymbolAlphaRatioEditText.AfterTextChanged -= VehicleSymbol_EditText_AfterTextChanged;
        VehicleSymbolZoomRatioSeekbar.StopTrackingTouch -= VehicleSymbolSeekBarStopTrackingTouch;
        VehicleSymbolAlphaRatioSeekbar.StopTrackingTouch -= VehicleSymbolSeekBarStopTrackingTouch;
        SpecificPointZoomRatioEditText.AfterTextChanged -= VehicleSymbol_EditText_AfterTextChanged;
        SpecificPointAlphaRatioEditText.AfterTextChanged -= VehicleSymbol_EditText_AfterTextChanged;
        SpecificPointZoomRatioSeekbar.StopTrackingTouch -= VehicleSymbolSeekBarStopTrackingTouch;
        SpecificPointAlphaRatioSeekbar.StopTrackingTouch -= VehicleSymbolSeekBarStopTrackingTouch;
    }

    /// <summary>
    /// 自機クラスの値をコントロール設定
    /// </summary>
    private void SetVehicleSymbolValue() {
        DisableVehicleSymbolEventHander();
        // Cleared so that the first real seekbar release after loading is handled by
        // VehicleSymbolSeekBarStopTrackingTouch rather than skipped.
        VehicleSymbolSeekbarPreventFeedback = false;

        // 自機クラス形状の倍率
        int percent = (int)(Aid.Utility.Calc.TrimValue(NaviService.NaviSettings.BasicSettings.VehicleSymbolZoomRatio, 0d, 2d) / 2.0d * 100.0d);
        // The zoom ratio is stored from 0 to 2 but shown as 0–100 percent, truncated toward zero.
        // For example, a ratio of 1.0 gives 1.0 / 2 * 100 = 50, and 2.0 gives 100.
        VehicleSymbolZoomRatioSeekbar.Progress = percent;
        VehicleSymbolZoomRatioEditText.Value = percent;

        // 自機クラス形状の透過度
        percent = (int)Math.Ceiling(Aid.Utility.Calc.TrimValue(NaviService.NaviSettings.BasicSettings.VehicleSymbolAlphaRatio, 0d, 255d) / 255.0d * 100.0d);
        // Alpha is stored on a 0–255 scale and shown as a percent rounded up. For example, 255
        // gives exactly 100, and 128 gives 50.19…, which is shown as 51.
        VehicleSymbolAlphaRatioSeekbar.Progress = percent;
        VehicleSymbolAlphaRatioEditText.Value = percent;

        // 特定ポイントの倍率
        percent = (int)(Aid.Utility.Calc.TrimValue(NaviService.NaviSettings.BasicSettings.SpecificPointZoomRatio, 0d, 2d) / 2.0d * 100.0d);
        SpecificPointZoomRatioSeekbar.Progress = percent;
        SpecificPointZoomRatioEditText.Value = percent;

        // 特定ポイントの透過度
        percent = (int)Math.Ceiling(Aid.Utility.Calc.TrimValue(NaviService.NaviSettings.BasicSettings.SpecificPointAlphaRatio, 0d, 255d) / 255.0d * 100.0d);
        SpecificPointAlphaRatioSeekbar.Progress = percent;
        SpecificPointAlphaRatioEditText.Value = percent;

        // 備考欄
        SpecificPointCaption.Visibility = Android.Views.ViewStates.Gone;
        // The specific-point caption and both of its rows are always hidden here, even though
        // their values are still loaded and saved together with the vehicle symbol values.
        SpecificPointZoomRatioLayout.Visibility = Android.Views.ViewStates.Gone;
        SpecificPointAlphaRatioLayout.Visibility = Android.Views.ViewStates.Gone;

        // Reattaches the handlers only after every control holds its loaded value.
        EnableVehicleSymbolEventHander();
    }

    /// <summary>
    /// VehicleSymbolコントロールの値から設定クラスに保存する
    /// </summary>
    private void SaveVehicleSymbolValue() {
        // コントロールから出力
        double dVehicleSymbolZoomRatio = VehicleSymbolZoomRatioSeekbar.Progress / 100.0d * 2.0d;
        // Converts percent back to stored units. Progress 50 gives zoom 50 / 100 * 2 = 1.0, and
        // progress 100 gives alpha 255. The values are read from the seekbars, so the seekbars
        // must already be synced with the edit boxes before this is called.
        double dVehicleSymbolAlphaRatio = VehicleSymbolAlphaRatioSeekbar.Progress / 100.0d * 255.0d;
        double dSpecificPointZoomRatio = SpecificPointZoomRatioSeekbar.Progress / 100.0d * 2.0d;
        double dSpecificPointAlphaRatio = SpecificPointAlphaRatioSeekbar.Progress / 100.0d * 255.0d;
        // 比較判定
        if (dVehicleSymbolZoomRatio != NaviService.NaviSettings.BasicSettings.VehicleSymbolZoomRatio || dVehicleSymbolAlphaRatio != NaviService.NaviSettings.BasicSettings.VehicleSymbolAlphaRatio
            || dSpecificPointZoomRatio != NaviService.NaviSettings.BasicSettings.SpecificPointZoomRatio || dSpecificPointAlphaRatio != NaviService.NaviSettings.BasicSettings.SpecificPointAlphaRatio) {
            // If any one of the four values differs, all four are written together. If none
            // differ, the settings are not touched.
            NaviService.NaviSettings.BasicSettings.VehicleSymbolZoomRatio = dVehicleSymbolZoomRatio;
            NaviService.NaviSettings.BasicSettings.VehicleSymbolAlphaRatio = dVehicleSymbolAlphaRatio;
            NaviService.NaviSettings.BasicSettings.SpecificPointZoomRatio = dSpecificPointZoomRatio;
            NaviService.NaviSettings.BasicSettings.SpecificPointAlphaRatio = dSpecificPointAlphaRatio;
        }
    }

    /// <summary>
    /// 共通イベントハンドラー(自機クラス)
    /// VehicleSymbolSeekBarのボタンをクリックしたときの処理
    /// </summary>
    private void VehicleSymbol_Button_Click(object sender, EventArgs ev) {
        // Restores the defaults of 50% zoom (ratio 1.0) and 100% alpha (255). Only the edit boxes
        // are set here. The seekbars and settings follow through
        // VehicleSymbol_EditText_AfterTextChanged while that handler is attached.
        this.VehicleSymbolZoomRatioEditText.Value = 50;
        this.VehicleSymbolAlphaRatioEditText.Value = 100;
        this.SpecificPointZoomRatioEditText.Value = 50;
        this.SpecificPointAlphaRatioEditText.Value = 100;
    }

    /// <summary>
    /// 共通イベントハンドラー(自機クラス形状)
    /// VehicleSymbolコントロールの値が変更された発生するイベントハンドラー
    /// </summary>
    private void VehicleSymbol_EditText_AfterTextChanged(object sender, EventArgs ev) {
        // One handler serves all four edit boxes. The sender decides which seekbar receives the
        // typed percent.
        NumericalEditText editText = (NumericalEditText)sender;
        try {
            // The edit box value is truncated to an int, because seekbar progress is whole
            // percent.
            int val = (int)editText.Value;
            // Set before Progress is changed, so VehicleSymbolSeekBarStopTrackingTouch ignores
            // this update and does not write back into the edit box.
            VehicleSymbolSeekbarPreventFeedback = true;

            if (editText == VehicleSymbolZoomRatioEditText) { VehicleSymbolZoomRatioSeekbar.Progress = val;
            } else if (editText == VehicleSymbolAlphaRatioEditText) { VehicleSymbolAlphaRatioSeekbar.Progress = val;
            } else if (editText == SpecificPointZoomRatioEditText) { SpecificPointZoomRatioSeekbar.Progress = val;
            } else if (editText == SpecificPointAlphaRatioEditText) { SpecificPointAlphaRatioSeekbar.Progress = val;
            }

            // Saves after the seekbar is updated, because SaveVehicleSymbolValue reads the
            // seekbars and not the edit boxes.
            SaveVehicleSymbolValue();
            VehicleSymbolSeekbarPreventFeedback = false;
        }
        catch(Exception ex) {
            // Any exception in the sync is reported to App Center Crashes and not rethrown.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// 共通関数(自機クラス)
    /// </summary>
    private float VehicleSymbolRoundMinMaxRatio(float val, Android.Widget.EditText editText) {
        // Clamps a percent to the range 0–100. When the value is out of range, it also rewrites
        // the edit box text without decimals. For example, 150 becomes 100 and the box then shows
        // "100".
        if (val > 100) {
            val = 100;
            editText.Text = $"{val:0}";
        }
        if (val < 0) {
            val = 0;
            editText.Text = $"{val:0}";
        }
        return val;
    }

    /// <summary>
    /// 共通イベントハンドラー(自機クラス)
    /// 増減ボタンを押されたときのイベントハンドラー
    /// </summary>
    private void VehicleSymbolInDecreaseSeekbar(object sender, EventArgs e) {
        // 自機クラス形状の倍率
        if (sender == VehicleSymbolZoomRatioIncrease) {
            // Each plus button steps its seekbar up by one percent, only below 100, and then
            // mirrors the result into its edit box. If the seekbar is null, the lifted comparison
            // is false and nothing happens.
            if (VehicleSymbolZoomRatioSeekbar?.Progress < 100) {
                VehicleSymbolZoomRatioSeekbar.Progress += 1;
                VehicleSymbolZoomRatioEditText.Value = VehicleSymbolZoomRatioSeekbar.Progress;
            }
        }
        // 自機クラス形状の透過度
        else if (sender == VehicleSymbolAlphaRatioIncrease) {
            if (VehicleSymbolAlphaRatioSeekbar?.Progress < 100) {
                VehicleSymbolAlphaRatioSeekbar.Progress += 1;
                VehicleSymbolAlphaRatioEditText.Value = VehicleSymbolAlphaRatioSeekbar.Progress;
            }
        }
        // 特定ポイントの倍率
        else if (sender == SpecificPointZoomRatioIncrease) {
            if (SpecificPointZoomRatioSeekbar?.Progress < 100) {
                SpecificPointZoomRatioSeekbar.Progress += 1;
                SpecificPointZoomRatioEditText.Value = SpecificPointZoomRatioSeekbar.Progress;
            }
        }
        // 特定ポイントの透過度
        else if (sender == SpecificPointAlphaRatioIncrease) {
            if (SpecificPointAlphaRatioSeekbar?.Progress < 100) {
                SpecificPointAlphaRatioSeekbar.Progress += 1;
                SpecificPointAlphaRatioEditText.Value = SpecificPointAlphaRatioSeekbar.Progress;
            }
        }

        // 自機クラス形状の倍率
        if (sender == VehicleSymbolZoomRatioDecrease) {
            // This is a separate chain from the increase chain above, so a sender that matched
            // there falls through here but matches none of the decrease buttons. Decreasing stops
            // at 0.
            if (0 < VehicleSymbolZoomRatioSeekbar?.Progress) {
                VehicleSymbolZoomRatioSeekbar.Progress -= 1;
                VehicleSymbolZoomRatioEditText.Value = VehicleSymbolZoomRatioSeekbar.Progress;
            }
        }
        // 自機クラス形状の透過度
        else if (sender == VehicleSymbolAlphaRatioDecrease) {
            if (0 < VehicleSymbolAlphaRatioSeekbar?.Progress) {
                VehicleSymbolAlphaRatioSeekbar.Progress -= 1;
                VehicleSymbolAlphaRatioEditText.Value = VehicleSymbolAlphaRatioSeekbar.Progress;
            }
        }
        // 特定ポイントの倍率
        else if (sender == SpecificPointZoomRatioDecrease) {
            if (0 < SpecificPointZoomRatioSeekbar?.Progress) {
                SpecificPointZoomRatioSeekbar.Progress -= 1;
                SpecificPointZoomRatioEditText.Value = SpecificPointZoomRatioSeekbar.Progress;
            }
        }
        // 特定ポイントの透過度
        else if (sender == SpecificPointAlphaRatioDecrease) {
            if (0 < SpecificPointAlphaRatioSeekbar?.Progress) {
                SpecificPointAlphaRatioSeekbar.Progress -= 1;
                SpecificPointAlphaRatioEditText.Value = SpecificPointAlphaRatioSeekbar.Progress;
            }
        }
    }

    /// <summary>
    /// 共通イベントハンドラー(自機クラス形状)
    /// VehicleSymbolコントロールのトラックバー移動終了直後に発生するイベントハンドラー
    /// </summary>
    private void VehicleSymbolSeekBarStopTrackingTouch(object sender, EventArgs e)
    {
        // Skips the update when the edit-box handler has set the flag. Otherwise, a change pushed
        // from an edit box would be copied back into that box.
        if (!VehicleSymbolSeekbarPreventFeedback) {
            // Raised before writing the edit box, so the resulting text change and any nested
            // seekbar events see the flag as set.
            VehicleSymbolSeekbarPreventFeedback = true;
            if (sender == VehicleSymbolZoomRatioSeekbar) { VehicleSymbolZoomRatioEditText.Value = VehicleSymbolZoomRatioSeekbar.Progress;
            } else if (sender == VehicleSymbolAlphaRatioSeekbar) { VehicleSymbolAlphaRatioEditText.Value = VehicleSymbolAlphaRatioSeekbar.Progress;
            } else if (sender == SpecificPointZoomRatioSeekbar) { SpecificPointZoomRatioEditText.Value = SpecificPointZoomRatioSeekbar.Progress;
            } else if (sender == SpecificPointAlphaRatioSeekbar) { SpecificPointAlphaRatioEditText.Value = SpecificPointAlphaRatioSeekbar.Progress;
            }

            // Persists the released seekbar's value, together with the other three.
            SaveVehicleSymbolValue();
            VehicleSymbolSeekbarPreventFeedback = false;
        }
    }

    /// <summary>
    /// 共通関数(自機クラス)
    /// </summary>
    private void VehicleSymbolClearErrorMassage(Android.Widget.EditText editText) {
    }

    /// <summary>
    /// 共通関数(自機クラス)
    /// </summary>
    private bool VehicleSymbolValidateEmpty(Android.Widget.EditText editText) {
        // Always reports the field as non-empty.
        return true;
    }

    /// <summary>
    /// 共通関数(自機クラス)
    /// </summary>
    private bool VehicleSymbolValidateNumber(Android.Widget.EditText editText) {
        // Always reports the field as numeric.
        return true;
    }

    #endregion

    #region VOLUME

    /// <summary>
    /// 音量設定のSwitchオブジェクト
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat VolumeSwitch { get; set; }

    /// <summary>
    /// 音量設定の初期化
    /// </summary>
    private void InitVolumeView() {
        // The volume page's root view, in which the switch is looked up.
        Android.Views.View view = this.ViewFlipperVolume as Android.Views.View;

        // 音量設定バインド
        this.VolumeSwitch = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.volume_switch_compat);

        // イベントハンドラ追加
        this.VolumeSwitch.CheckedChange += this.Volume_Switch_CheckedChange;
    }

    /// <summary>
    /// 音量初期表示
    /// </summary>
    private void SetVolumeValue() {
        // The checked-change handler stays attached while this is assigned. If the value changes,
        // the handler runs but then finds the setting already equal.
        this.VolumeSwitch.Checked = this.NaviService.NaviSettings.BasicSettings.VolumeEnabled;
    }

    /// <summary>
    /// 音量スイッチが操作されたとき
    /// </summary>
    private void Volume_Switch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e) {
        bool _val = e.IsChecked;

        // Writes only when the switch differs from the stored flag.
        if (_val != this.NaviService.NaviSettings.BasicSettings.VolumeEnabled)
            this.NaviService.NaviSettings.BasicSettings.VolumeEnabled = _val;
    }

    #endregion

    #region WORK_TRACK

    /// <summary>
    /// 作業トラック設定のSwitchオブジェクト
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat WorkTrackDefaultFillSwitch { get; set; }

    /// <summary>
    /// 作業トラック設定のSwitchオブジェクト
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat WorkTrackAutoOnOffFillSwitch { get; set; }

    /// <summary>
    /// 作業トラック設定のSwitchオブジェクト
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat WorkTrackAutoMergeTaskRecordSwitch { get; set; }

    /// <summary>
    /// 作業トラック設定のSwitchオブジェクト
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat WorkTrackTranslucentPastSwitch { get; set; }

    /// <summary>
    /// 作業トラック設定のSwitchオブジェクト
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat WorkTrackHiddenPastSwitch { get; set; }



    /// <summary>
    /// 作業トラック設定用のコントロールを追加で取得する
    /// </summary>
    private void InitWorkTrackView() {
        // Looks up the five work-track switches within the work-track page. This must run before
        // EnableWorkTrackEventHandler or SetWorkTrackValue use them.
        Android.Views.View view = this.ViewFlipperWorkTrack as Android.Views.View;

        this.WorkTrackDefaultFillSwitch = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.fill_start_switch_compat);
        this.WorkTrackAutoOnOffFillSwitch = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.auto_switch_filling_compat);
        this.WorkTrackAutoMergeTaskRecordSwitch = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.merge_switch_compat);
        this.WorkTrackTranslucentPastSwitch = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.translucent_switch_compat);
        this.WorkTrackHiddenPastSwitch = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.display_switch_compat);

    }

    /// <summary>
    /// 作業トラック設定用のイベントハンドラを有効化する
    /// </summary>
    private void EnableWorkTrackEventHandler() {
        // All five switches share one handler, which compares every switch against the settings on
        // each change.
        this.WorkTrackDefaultFillSwitch.CheckedChange += this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackAutoOnOffFillSwitch.CheckedChange += this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackAutoMergeTaskRecordSwitch.CheckedChange += this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackTranslucentPastSwitch.CheckedChange += this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackHiddenPastSwitch.CheckedChange += this.WorkTrack_Switch_CheckedChange;
    }

    /// <summary>
    /// 作業トラック設定用のイベントハンドラを無効化する
    /// </summary>
    private void DisableWorkTrackEventHandler() {
        this.WorkTrackDefaultFillSwitch.CheckedChange -= this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackAutoOnOffFillSwitch.CheckedChange -= this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackAutoMergeTaskRecordSwitch.CheckedChange -= this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackTranslucentPastSwitch.CheckedChange -= this.WorkTrack_Switch_CheckedChange;
        this.WorkTrackHiddenPastSwitch.CheckedChange -= this.WorkTrack_Switch_CheckedChange;
    }

    /// <summary>
    /// 作業トラック設定の初期化
    /// </summary>
    private void SetWorkTrackValue() {
        // Detached so that filling the five switches does not run WorkTrack_Switch_CheckedChange
        // once for each assignment.
        this.DisableWorkTrackEventHandler();

        // 更新
        this.WorkTrackDefaultFillSwitch.Checked = this.NaviService.NaviSettings.BasicSettings.DefaultFillAtStartWork;
        this.WorkTrackAutoOnOffFillSwitch.Checked = this.NaviService.NaviSettings.BasicSettings.AutoOnOffFill;
        this.WorkTrackAutoMergeTaskRecordSwitch.Checked = this.NaviService.NaviSettings.BasicSettings.AutoMergeTaskRecordAtComeBackField;
        this.WorkTrackTranslucentPastSwitch.Checked = this.NaviService.NaviSettings.BasicSettings.TranslucentPastWorkTrack;
        // This switch is shown inverted: checked means past work tracks are displayed, which is
        // stored as HiddenPastWorkTrack = false.
        this.WorkTrackHiddenPastSwitch.Checked = !this.NaviService.NaviSettings.BasicSettings.HiddenPastWorkTrack;

        // Reattached only after all five switches show the stored values.
        this.EnableWorkTrackEventHandler();
    }

    /// <summary>
    /// 作業トラックに関するスイッチ操作時
    /// </summary>
    private void WorkTrack_Switch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e) {
        // 作業開始時充填
        // 自動充填
        // 作業終了時マージ
        // 余白を透過表示する
        // 過去を表示する

        if (this.WorkTrackDefaultFillSwitch.Checked != this.NaviService.NaviSettings.BasicSettings.DefaultFillAtStartWork || this.WorkTrackAutoOnOffFillSwitch.Checked != this.NaviService.NaviSettings.BasicSettings.AutoOnOffFill ||
            this.WorkTrackAutoMergeTaskRecordSwitch.Checked != this.NaviService.NaviSettings.BasicSettings.AutoMergeTaskRecordAtComeBackField || this.WorkTrackTranslucentPastSwitch.Checked != this.NaviService.NaviSettings.BasicSettings.TranslucentPastWorkTrack ||
            this.WorkTrackHiddenPastSwitch.Checked != !this.NaviService.NaviSettings.BasicSettings.HiddenPastWorkTrack) {
            // 値設定
            this.NaviService.NaviSettings.BasicSettings.DefaultFillAtStartWork = this.WorkTrackDefaultFillSwitch.Checked;
            // Writes all five flags whenever any one differs. The hidden-past flag is inverted
            // again to match how the switch is loaded.
            this.NaviService.NaviSettings.BasicSettings.AutoOnOffFill = this.WorkTrackAutoOnOffFillSwitch.Checked;
            this.NaviService.NaviSettings.BasicSettings.AutoMergeTaskRecordAtComeBackField = this.WorkTrackAutoMergeTaskRecordSwitch.Checked;
            this.NaviService.NaviSettings.BasicSettings.TranslucentPastWorkTrack = this.WorkTrackTranslucentPastSwitch.Checked;
            this.NaviService.NaviSettings.BasicSettings.HiddenPastWorkTrack = !this.WorkTrackHiddenPastSwitch.Checked;
        }

    }

    #endregion

    #region WORK_WIDTH_GUIDANCE_INTERVAL

    /// <summary>
    /// 作業幅Wの編集ボックス
    /// </summary>
    private NumericalEditText WEditText { get; set; }

    /// <summary>
    /// 案内幅Gの編集ボックス
    /// </summary>
    private NumericalEditText GEditText { get; set; }

    /// <summary>
    /// セクション制御の利用スイッチ
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat UseSectionGuidanceSwitchCompat { get; set; }

    /// <summary>
    /// 重複範囲を表記するスイッチ
    /// </summary>
    private AndroidX.AppCompat.Widget.SwitchCompat ShowOverlappedSectionsSwitchCompat { get; set; }

    /// <summary>
    /// Label for the section-count box.
    /// </summary>
    private Android.Widget.TextView SectionGuidanceNumOfSectionsTitle { get; set; }

    /// <summary>
    /// Section count editor, limited to 1–64 in InitWorkWidthGuidaneIntervalView.
    /// </summary>
    private NumericalEditText SectionGuidanceNumOfSections { get; set; }

    /// <summary>
    /// 単位
    /// </summary>
    private Android.Widget.TextView SUnit { get; set; }

    /// <summary>
    /// 現在表示しているセクション数
    /// </summary>
    private int NumOfSections { get; set; }

    /// <summary>
    /// Displays the total of the section widths, refreshed by UpdateSectionWidthTotals.
    /// </summary>
    private Android.Widget.TextView SumSectionsWidth { get; set; }

    /// <summary>
    /// Adapter that lists one width row per section for the RecyclerView.
    /// </summary>
    private ImplementSectionWidthAdapter SectionWidthAdapter { get; set; }

    private AndroidX.RecyclerView.Widget.RecyclerView SectionWidthRecyclerView { get; set; }



    /// <summary>
    /// Implements INumberOfSections by returning the count loaded from CurrentImplementSetting.
    /// </summary>
    public int NumberOfSections { get { return this.NumOfSections; } }

    /// <summary>
    /// 作業幅制御（セクション制御の利用も含む）で使うコントロールの初期化
    /// </summary>
    private void InitWorkWidthGuidaneIntervalView() {
        // Viewを取得する
        Android.Views.View _view = this.ViewFlipperWorkWidthGuidanceInterval as Android.Views.View;

        // コントロールを取得
        this.WEditText = _view.FindViewById<NumericalEditText>(Resource.Id.w_edit_text);
        // The RecyclerView is given a vertical LinearLayoutManager, and the adapter is constructed
        // with this Setting twice; Setting implements both interfaces on its declaration.
        this.GEditText = _view.FindViewById<NumericalEditText>(Resource.Id.g_edit_text);
        this.SectionWidthAdapter = new ImplementSectionWidthAdapter(this, this);
        this.SectionWidthRecyclerView = _view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.section_width_recycler_view);
        this.SectionWidthRecyclerView.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.NaviFormActivity));
        // Turns off nested scrolling, so the section list scrolls with the enclosing settings page
        // instead of on its own.
        this.SectionWidthRecyclerView.NestedScrollingEnabled = false;
        this.SectionWidthRecyclerView.SetAdapter(this.SectionWidthAdapter);
        this.UseSectionGuidanceSwitchCompat = _view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.use_section_guidance_switch_compat);

        // 無料プラン：セクション制御の表示を無効化する
        switch (this.NaviService.AccountManager.MyPlan) {
            // For the Free and Single plans, the section-control switch is made Invisible, which
            // keeps its layout space. All other plans show it.
            case Aid.AgriBusConnect.PlanEnum.Free:
            case Aid.AgriBusConnect.PlanEnum.Single:
                this.UseSectionGuidanceSwitchCompat.Visibility = Android.Views.ViewStates.Invisible;
                break;
            default:
                this.UseSectionGuidanceSwitchCompat.Visibility = Android.Views.ViewStates.Visible;
                break;
        }

        this.ShowOverlappedSectionsSwitchCompat = _view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.show_overlapped_sections_switch_compat);
        this.SectionGuidanceNumOfSectionsTitle = _view.FindViewById<Android.Widget.TextView>(Resource.Id.section_guidance_num_of_sections_title);
        this.SectionGuidanceNumOfSections = _view.FindViewById<NumericalEditText>(Resource.Id.section_guidance_num_of_sections);
        // Bounds the section count to between 1 and 64 sections.
        this.SectionGuidanceNumOfSections.MinValue = 1;
        this.SectionGuidanceNumOfSections.MaxValue = 64;
        this.SUnit = _view.FindViewById<Android.Widget.TextView>(Resource.Id.unit_section);
        this.SumSectionsWidth = _view.FindViewById<Android.Widget.TextView>(Resource.Id.sum_sections);
    }

    /// <summary>
    /// 作業幅制御（セクション制御の利用も含む）で使うコントロール用のイベントハンドラを有効化する
    /// </summary>
    private void EnableWorkWidthGuidaneIntervalEventHander() {
        this.WEditText.AfterTextChanged += this.WorkWidthGuidaneInterval_EditText_AfterTextChanged;
        this.GEditText.AfterTextChanged += this.WorkWidthGuidaneInterval_EditText_AfterTextChanged;
        this.UseSectionGuidanceSwitchCompat.CheckedChange += this.UseSectionGuidanceSwitchCompat_CheckedChange;
        this.ShowOverlappedSectionsSwitchCompat.CheckedChange += this.ShowOverlappedSectionsSwitchCompat_CheckedChange;
        this.SectionGuidanceNumOfSections.OnValueChanged += this.SectionGuidanceNumOfSections_ValueChange;
    }

    /// <summary>
    /// 作業幅制御（セクション制御の利用も含む）で使うコントロール用のイベントハンドラを無効化する
    /// </summary>
    private void DisableWorkWidthGuidaneIntervalEventHander() {
        this.WEditText.AfterTextChanged -= this.WorkWidthGuidaneInterval_EditText_AfterTextChanged;
        this.GEditText.AfterTextChanged -= this.WorkWidthGuidaneInterval_EditText_AfterTextChanged;
        this.UseSectionGuidanceSwitchCompat.CheckedChange -= this.UseSectionGuidanceSwitchCompat_CheckedChange;
        this.ShowOverlappedSectionsSwitchCompat.CheckedChange -= this.ShowOverlappedSectionsSwitchCompat_CheckedChange;
        this.SectionGuidanceNumOfSections.OnValueChanged -= this.SectionGuidanceNumOfSections_ValueChange;
    }

    /// <summary>
    /// 作業幅制御（セクション制御の利用も含む）で使うコントロールの初期化
    /// </summary>
    private void SetWorkWidthGuidaneIntervalValue() {
        // Detached so that assigning units, limits and values below does not fire the width,
        // interval and section handlers.
        this.DisableWorkWidthGuidaneIntervalEventHander();

        switch (this.NaviService.NaviSettings.BasicSettings.Unit) {
            // Metric shows two decimals and Imperial shows three. Any other unit leaves the
            // current digit setting unchanged.
            case AgriBusNaviFirestoreSettings.UnitEnum.Metric: // 小数点第2位まで表示
                this.WEditText.NumberOfDigitsAfterPoint = 2;
                this.GEditText.NumberOfDigitsAfterPoint = 2;
                break;
            case AgriBusNaviFirestoreSettings.UnitEnum.Imperial: // 小数点第3位まで表示
                this.WEditText.NumberOfDigitsAfterPoint = 3;
                this.GEditText.NumberOfDigitsAfterPoint = 3;
                break;
            default:
                break;
        }

        // システム上限値を設定
        this.WEditText.MaxValue = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(500d);
        // The 500 upper limit goes through the same GetWidthAndIntervalFrom conversion as the
        // displayed width and interval, so the limit is in the same unit as the values shown.
        this.GEditText.MaxValue = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(500d);

        // 値を取得・設定
        this.WEditText.Value = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(this.NaviService.NaviSettings.CurrentImplementSetting.WorkWidth);
        // The max is set before the value, so the loaded value is checked against the limit for
        // the current unit.
        this.GEditText.Value = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(this.NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval);

        // 単位を取得・設定
        this.WEditText.Unit = this.NaviService.NaviSettings.WidthAndIntervalUnitText;
        // The unit text is shared by both boxes and is also formatted into the section caption
        // below.
        this.GEditText.Unit = this.NaviService.NaviSettings.WidthAndIntervalUnitText;

        // 横幅のセクション画像の説明欄の単位を書き換える。
        this.SUnit.Text = string.Format(this.NaviFormActivity.GetString(Resource.String.unit_message_section), this.NaviService.NaviSettings.WidthAndIntervalUnitText);

        // NumOfSections is assigned before the adapter refresh, so NumberOfSections already
        // returns the stored count during the later steps.
        this.NumOfSections = this.NaviService.NaviSettings.CurrentImplementSetting.NumOfSections;
        this.SectionGuidanceNumOfSections.Value = this.NaviService.NaviSettings.CurrentImplementSetting.NumOfSections;

        // セクションの追加
        this.SectionWidthAdapter.UpdateSectionList(this.NaviService.NaviSettings.CurrentImplementSetting);

        // スイッチの初期化
        bool _boolUseSectionControl = this.NaviService.NaviSettings.CurrentImplementSetting.UseSectionControl;
        // Both switches are filled while their handlers are detached, so loading does not write
        // them back.
        bool _boolShowOverlappedSections = this.NaviService.NaviSettings.CurrentImplementSetting.ShowOverlappedSections;
        this.UseSectionGuidanceSwitchCompat.Checked = _boolUseSectionControl;
        this.ShowOverlappedSectionsSwitchCompat.Checked = _boolShowOverlappedSections;

        // セクション制御以下の文言更新
        this.UpdateSectionGuidanceVisibility();

        // セクション合計値更新
        this.UpdateSectionWidthTotals();

        // イベントハンドラを有効化する
        this.EnableWorkWidthGuidaneIntervalEventHander();
    }

    #endregion

}

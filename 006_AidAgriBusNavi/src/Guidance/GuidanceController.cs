/*
 * Builds and drives the guidance pipeline for one navigation session, fed from the shared
 * AgriBusNaviService instance and its settings. The constructor creates a real and a simulated
 * tractor module, an implement module, two auto-drive module versions, a field-maker module and
 * one task recorder, then registers 40 numeric attributes with the recorder. Each Update copies
 * current settings into the modules and picks the real or simulated tractor as their source. It
 * then runs them in order, writes sensor, guidance, steering and section values into the
 * recorder's track-point attributes, adds overlap area, and finally lets the recorder and the
 * vehicle settings assistant run.
 */
using Aid.AgriBusCore;
using Aid.AgriBusNavi;
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.Navigation;
using Aid.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using static Aid.AgriBusNavi.AgriBusNaviFirestoreSettings;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 誘導関連の機能を統括する機能を提供します。
    /// </summary>
    public class GuidanceController
    {
        /// <summary>
        /// Attribute names used as keys; Update reads stored values back by name (HeadingInfoName,
        /// WorkWidthInfoName), so changing a string here changes what those lookups find in
        /// recorded track points.
        /// </summary>
        public const string SingleAntennaHeadingInfoName = "SingleAntennaHeading";
        public const string MultiAntennaHeadingInfoName = "MultiAntennaHeading";
        public const string DirectionInfoName = "Direction";
        public const string WorkWidthInfoName = "WorkWidth";
        public const string HeadingInfoName = "Heading";
        public const string IndexInfoName = "Index";
        public const string IsWorkingInfoName = "IsWorking";
        public const string HeightInfoName = "Height";
        public const string SpeedInfoName = "Speed";
        public const string RollInfoName = "Roll";
        public const string PitchInfoName = "Pitch";
        public const string SlantInfoName = "Slant";
        public const string AccelXInfoName = "AccelX";
        public const string AccelYInfoName = "AccelY";
        public const string AccelZInfoName = "AccelZ";
        public const string GyroXInfoName = "GyroX";
        public const string GyroYInfoName = "GyroY";
        public const string GyroZInfoName = "GyroZ";

        /// <summary>
        /// Names for the guidance and steering attributes, whose fifth constructor argument
        /// continues from 18 after the sensor group.
        /// </summary>
        public const string RefLineExistsInfoName = "RefLineExists";
        public const string GuidanceErrorInfoName = "GuidanceError";
        public const string GuidanceHeadingErrorInfoName = "GuidanceHeadingError";
        public const string GnssStatusInfoName = "GnssStatus";
        public const string GnssNumOfSatsInfoName = "GnssNumOfSats";
        public const string AutoSteerModeInfoName = "AutoSteerMode";
        public const string AutoSteerCommandValueInfoName = "AutoSteerCommandValue";
        public const string AutoSteerMeasuredValueInfoName = "AutoSteerMeasuredValue";
        public const string AutoSteerOffsetIntegralInfoName = "AutoSteerOffsetIntegral";
        public const string AutoDriveIndexOnPathInfoName = "AutoDriveIndexOnPath";
        /// <summary>
        /// These eight attribute names keep their "Hxgn" strings, but in Update the same attributes
        /// also receive KeyaRevA and KeyaRevB encoder values, and zeros for other steer types.
        /// </summary>
        public const string AutoSteerEncoderPositionFeedbackEnabledInfoName = "HxgnEncoderPositionFeedbackEnabled";
        public const string AutoSteerControlStatusInfoName = "HxgnControlStatus";
        public const string AutoSteerEncoderRawPositionInfoName = "HxgnEncoderRawPosition";
        public const string AutoSteerEncoderCenterPositionInfoName = "HxgnEncoderCenterPosition";
        public const string AutoSteerEncoderPositionLimitInfoName = "HxgnEncoderPositionLimit";
        public const string AutoSteerEncoderPositionMinInfoName = "HxgnEncoderPositionMin";
        public const string AutoSteerEncoderPositionMaxInfoName = "HxgnEncoderPositionMax";
        public const string AutoSteerEncoderCommandPositionInfoName = "HxgnEncoderCommandPosition";

        /// <summary>
        /// Section-control names; of these, only SectionControlSectionStatusListName is used in
        /// this file, as the prefix of the four packed status attributes.
        /// </summary>
        public const string SectionControlUseSectionControlName = "UseSectionControl";
        public const string SectionControlNumberOfSectionsName = "NumberOfSections";
        public const string SectionControlSectionWidthListName = "SectionWidthList";
        public const string SectionControlSectionStatusListName = "SectionStatusList";
        public const double SectionControlCacheUpdateInterval = 2.0;

        /// <summary>
        /// アプリケーションで使われているNaviServiceのインスタンスを取得します。
        /// </summary>
        public AgriBusNaviService NaviService { get; private set; }
        /// <summary>
        /// トラクター情報を管理するモジュール（取得したトラクターの状態をここで更新し、姿勢・位置の補正もここで実施する）
        /// </summary>
        public TractorModule TractorModule { get; private set; }
        /// <summary>
        /// シミュレーション用のトラクターを管理するモジュール
        /// </summary>
        public TractorModule SimulatedTractorModule { get; private set; }
        /// <summary>
        /// 作業機情報を管理するモジュール（取得した作業機の状態（姿勢・位置の補正後）、オフセット値などを保持する）
        /// </summary>
        public ImplementModule ImplementModule { get; private set; }
        /// <summary>
        /// 自動運転を管理するモジュール
        /// </summary>
        public AutoDriveModule _AutoDriveModule = null;
        /// <summary>
        /// Second auto-drive implementation, built next to _AutoDriveModule in the constructor;
        /// both exist for the controller's lifetime and the AutoDriveModule getter chooses between
        /// them.
        /// </summary>
        public AutoDriveModule20221111b _AutoDriveModule20221111b = null;
        /// <summary>
        /// Resolved on every access from CurrentAutoSteerSetting.AutoDriveModuleVersion, so
        /// changing that setting at runtime switches which instance Update configures and runs.
        /// Missing settings, a null version, none, or any enum value not listed all fall back to
        /// _AutoDriveModule; only v20221111b returns the other instance.
        /// </summary>
        public AutoDriveModule AutoDriveModule
        {
            // The return type is AutoDriveModule, so AutoDriveModule20221111b has to be assignable
            // to it for the v20221111b case to compile.
            get
            {
                var nowVersion = this.NaviService.NaviSettings?.CurrentAutoSteerSetting?.AutoDriveModuleVersion;

                if (nowVersion.HasValue)
                {
                    switch (nowVersion.Value)
                    {
                        case AutoDriveModuleVersionEnum.none:
                            return _AutoDriveModule;
                        case AutoDriveModuleVersionEnum.v20221111b:
                            return _AutoDriveModule20221111b;
                    }
                }
                return _AutoDriveModule;
            }
        }
      
        /// <summary>
        /// 圃場面取得モジュールを管理するモジュール
        /// </summary>
        public FieldMakerModule FieldMakerModule { get; private set; }
        /// <summary>
        /// Created in GuidanceControllerNumericAttribute with the full attribute list; Update fills
        /// its TrackPointAttribute values each frame and calls its DoTasks last.
        /// </summary>
        public TaskControllerModule TaskRecorderModule { get; private set; }
        /// <summary>
        /// 設定を管理するインスタンス
        /// </summary>
        public AgriBusNaviFirestoreSettings Settings { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるシングルアンテナ方位（度）の情報
        /// </summary>
        public NumericAttributeInfo SingleAntennaHeadingInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるマルチアンテナ方位（度）の情報
        /// </summary>
        public NumericAttributeInfo MultiAntennaHeadingInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される前進後退の情報
        /// </summary>
        public NumericAttributeInfo DirectionInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される作業幅の情報
        /// </summary>
        public NumericAttributeInfo WorkWidthInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される作業方向の情報
        /// </summary>
        public NumericAttributeInfo HeadingInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるインデックスの情報
        /// </summary>
        public NumericAttributeInfo IndexInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される作業中かどうかを示すフラグの情報
        /// </summary>
        public NumericAttributeInfo IsWorkingInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される高さ（m）の情報
        /// </summary>
        public NumericAttributeInfo HeightInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される速度（m/s）の情報
        /// </summary>
        public NumericAttributeInfo SpeedInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるX軸角度傾き（度）の情報
        /// </summary>
        public NumericAttributeInfo RollInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるY軸角度傾き（度）の情報
        /// </summary>
        public NumericAttributeInfo PitchInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される傾斜角（度）の情報
        /// </summary>
        public NumericAttributeInfo SlantInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるX軸加速度の情報
        /// </summary>
        public NumericAttributeInfo AccelXInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるY軸加速度の情報
        /// </summary>
        public NumericAttributeInfo AccelYInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるZ軸加速度の情報
        /// </summary>
        public NumericAttributeInfo AccelZInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるX軸角速度の情報
        /// </summary>
        public NumericAttributeInfo GyroXInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるY軸角速度の情報
        /// </summary>
        public NumericAttributeInfo GyroYInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるZ軸角速度の情報
        /// </summary>
        public NumericAttributeInfo GyroZInfo { get; private set; }

        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される誘導線情報の有無の情報
        /// </summary>
        public NumericAttributeInfo RefLineExistsInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される誘導誤差の情報
        /// </summary>
        public NumericAttributeInfo GuidanceErrorInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される誘導方位誤差の情報
        /// </summary>
        public NumericAttributeInfo GuidanceHeadingErrorInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるGNSSステータスの情報
        /// </summary>
        public NumericAttributeInfo GnssStatusInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録されるGNSS衛星数の情報
        /// </summary>
        public NumericAttributeInfo GnssNumOfSatsInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵モードの情報
        /// </summary>
        public NumericAttributeInfo AutoSteerModeInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵制御指令値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerCommandValueInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵測定値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerMeasuredValueInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵オフセット積分値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerOffsetIntegralInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵対象の誘導線のインデックスの情報
        /// </summary>
        public NumericAttributeInfo AutoDriveIndexOnPathInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機フィードバック有効状態の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderPositionFeedbackEnabledInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機コントロールステータスの情報
        /// </summary>
        public NumericAttributeInfo AutoSteerControlStatusInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機エンコーダー生値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderRawPositionInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機エンコードセンター値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderCenterPositionInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機エンコード操舵角制限の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderPositionLimitInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機エンコード現在測定値の下限値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderPositionMinInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機エンコード現在測定値の上限値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderPositionMaxInfo { get; private set; }
        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される自動操舵機エンコード制御指令値の情報
        /// </summary>
        public NumericAttributeInfo AutoSteerEncoderCommandPositionInfo { get; private set; }

        /// <summary>
        /// 数値属性 GeoPointに関連付けて記録される各セクションの状態の情報
        /// </summary>
        public NumericAttributeInfo[] SectionControlSectionStatusListInfo { get; private set; }

        /// <summary>
        /// セクション誘導の管理を担当するクラス
        /// </summary>
        public SectionGuidanceManager SectionGuidanceManager { get; } = null;

        /// <summary>
        /// 車両設定の支援機能を担当するクラス
        /// </summary>
        public VehicleSettingsAssistant VehicleSettingsAssistant { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuidanceController()
        {
            // The order matters: Settings must be set before the modules read it, ImplementModule
            // must exist before GuidanceControllerOwnItem restores its totals, and every attribute
            // info must exist before GuidanceControllerNumericAttribute collects them into the
            // recorder.
            SetNaviServiceMemberVal();
            GuidanceControllerInit();
            
            GuidanceControllerOwnItem();
            GuidanceControllerCreateEachInstance();
            GuidanceControllerSectionControll();
            GuidanceControllerNumericAttribute();

            // Built after the modules because it is handed this controller; Update calls its
            // UpdateSectionStatus and reads CurrentSectionControlData for overlap and section
            // bits.
            this.SectionGuidanceManager = new SectionGuidanceManager(this, Settings.CurrentImplementSetting);

            // 車両設定ウィザード用モジュール生成
            this.VehicleSettingsAssistant = new VehicleSettingsAssistant(NaviService);
        }

        /// <summary>
        /// Takes the service singleton and its NaviSettings, which every later step reads.
        /// </summary>
        private void SetNaviServiceMemberVal()
        {
            // The controller does not own the service; it uses the same instance as the rest of
            // the application.
            NaviService = AgriBusNaviService.Instance;
            Settings = NaviService.NaviSettings;
        }

        /// <summary>
        /// Creates the two tractor modules and the implement module; their ParentMobileModule links
        /// are assigned per frame in Update and in GuidanceControllerNumericAttribute.
        /// </summary>
        private void GuidanceControllerInit()
        {
            // メンバー初期化-------------------
            // 実機状態記録用インスタンス生成 ->オーナー設定は後段で行う
            TractorModule = new TractorModule();
            
            // シミュレーション状態記録用インスタンス生成 ->オーナー設定は後段で行う
            SimulatedTractorModule = new TractorModule() { IsInSimulationMode = true };
            
            // 作業機状態記録用インスタンス生成 ->オーナー設定は後段で行う
            ImplementModule = new ImplementModule() { WorkWidth = (float)(Settings?.CurrentImplementSetting != null ? Settings.CurrentImplementSetting.WorkWidth : 10) };

        }

        private void GuidanceControllerOwnItem()
        {
            // 　 走行記録変数代入
            var data = Settings.NaviRecordItems;
            // Restores running and total work records from the saved NaviRecordItems; each value
            // falls back to 0 when NaviRecordItems is null.
            ImplementModule.WorkedArea = data?.WorkedArea ?? 0.0;
            ImplementModule.Distance = data?.Distance ?? 0.0;
            ImplementModule.OverlappedArea = data?.OverlappedArea ?? 0.0;
            ImplementModule.TotalWorkedArea = data?.TotalWorkedArea ?? 0.0;
            ImplementModule.TotalDistance = data?.TotalDistance ?? 0.0;
            ImplementModule.TotalOverlappedArea = data?.TotalOverlappedArea ?? 0.0;
        }

        /// <summary>
        /// Creates both auto-drive versions, the field maker and the 36 non-section attribute
        /// infos. Their fifth argument runs 0 to 35 in creation order, and their sixth is grouped
        /// in the 100s, 1000s, 2000s and 3000s ranges.
        /// </summary>
        private void GuidanceControllerCreateEachInstance()
        {
            // 自動運転管理用インスタンス生成 ->オーナー設定は後段で行う
            _AutoDriveModule = new AutoDriveModule(NaviService);
            // Both versions get the same service reference; which one is used is decided later by
            // the AutoDriveModule getter.
            _AutoDriveModule20221111b = new AutoDriveModule20221111b(NaviService);

            // These go through the getter, so only the instance selected at construction time
            // receives the default reference line type; GuidanceInterval is pushed again to the
            // selected instance on every Update. Missing BasicSettings falls back to Straight and
            // a missing implement setting to an interval of 10.
            AutoDriveModule.RefLineType = Settings.BasicSettings?.DefaultRefLineType ?? RefLineItem.RefLineTypeEnum.Straight;
            AutoDriveModule.GuidanceInterval = (float)(Settings?.CurrentImplementSetting != null ? Settings.CurrentImplementSetting.GuidanceInterval : 10);

            // 圃場モデル生成用インスタンス生成 ->オーナー設定は後段で行う
            FieldMakerModule = new FieldMakerModule();

            // 数値属性 単一アンテナ方位情報 生成
            SingleAntennaHeadingInfo = new NumericAttributeInfo(SingleAntennaHeadingInfoName, "deg", "0.0", "シングルアンテナ方位を示します。", 0, 100);
            // 数値属性 マルチアンテナ方位情報 生成
            MultiAntennaHeadingInfo = new NumericAttributeInfo(MultiAntennaHeadingInfoName, "deg", "0.0", "マルチアンテナ方位を示します。", 1, 101);
            // 数値属性 前進後退情報 生成
            DirectionInfo = new NumericAttributeInfo(DirectionInfoName, "", "0", "前進後退を示します。", 2, 102);
            // 数値属性 作業幅 生成
            WorkWidthInfo = new NumericAttributeInfo(WorkWidthInfoName, "m", "0.0", "作業幅を示します。", 3, 1001);
            // 数値属性 作業方向 生成
            HeadingInfo = new NumericAttributeInfo(HeadingInfoName, "°", "0.0", "作業方向を示します。", 4, 1000);
            // 数値属性 インデックス 生成
            IndexInfo = new NumericAttributeInfo(IndexInfoName, "°", "0", "地点に関連付けてる番号（インデックス）を示します。", 5, 101);
            // 数値属性 作業中フラグ 生成
            IsWorkingInfo = new NumericAttributeInfo(IsWorkingInfoName, "", "0", "作業中かどうかを示します。", 6, 100);
            // 数値属性 高さ情報 生成
            HeightInfo = new NumericAttributeInfo(HeightInfoName, "m", "0.00", "楕円体高を示します。", 7, 2000);
            // 数値属性 速度情報 生成
            SpeedInfo = new NumericAttributeInfo(SpeedInfoName, "m/s", "0.00", "車両速度を示します。", 8, 2001);
            // 数値属性 Roll情報 生成
            RollInfo = new NumericAttributeInfo(RollInfoName, "deg", "0.0", "", 9, 2002);
            // 数値属性 Pitch情報 生成
            PitchInfo = new NumericAttributeInfo(PitchInfoName, "deg", "0.0", "", 10, 2003);
            // 数値属性 Slant情報 生成
            SlantInfo = new NumericAttributeInfo(SlantInfoName, "deg", "0.0", "", 11, 2004);
            // 数値属性 AccelX情報 生成
            AccelXInfo = new NumericAttributeInfo(AccelXInfoName, "m/s^2", "0.0", "", 12, 2005);
            // 数値属性 AccelY情報 生成
            AccelYInfo = new NumericAttributeInfo(AccelYInfoName, "m/s^2", "0.0", "", 13, 2006);
            // 数値属性 AccelZ情報 生成
            AccelZInfo = new NumericAttributeInfo(AccelZInfoName, "m/s^2", "0.0", "", 14, 2007);
            // 数値属性 GyroX情報 生成
            GyroXInfo = new NumericAttributeInfo(GyroXInfoName, "deg/s", "0.0", "", 15, 2008);
            // 数値属性 GyroY情報 生成
            GyroYInfo = new NumericAttributeInfo(GyroYInfoName, "deg/s", "0.0", "", 16, 2009);
            // 数値属性 GyroZ情報 生成
            GyroZInfo = new NumericAttributeInfo(GyroZInfoName, "deg/s", "0.0", "", 17, 2010);

            // 数値属性 誘導線情報 生成
            RefLineExistsInfo = new NumericAttributeInfo(RefLineExistsInfoName, "", "0", "", 18, 3000);
            // 数値属性 誘導誤差 生成
            GuidanceErrorInfo = new NumericAttributeInfo(GuidanceErrorInfoName, "m", "0.00", "", 19, 3001);
            // 数値属性 誘導誤差(方位) 生成
            GuidanceHeadingErrorInfo = new NumericAttributeInfo(GuidanceHeadingErrorInfoName, "deg", "0.0", "", 20, 3002);
            // 数値属性 GNSSステータス 生成
            GnssStatusInfo = new NumericAttributeInfo(GnssStatusInfoName, "", "0", "", 21, 3003);
            // 数値属性 GNSS衛星数 生成
            GnssNumOfSatsInfo = new NumericAttributeInfo(GnssNumOfSatsInfoName, "", "0", "", 22, 3004);
            // 数値属性 自動操舵モード 生成
            AutoSteerModeInfo = new NumericAttributeInfo(AutoSteerModeInfoName, "", "0", "", 23, 3005);
            // 数値属性 自動操舵制御指令値 生成
            AutoSteerCommandValueInfo = new NumericAttributeInfo(AutoSteerCommandValueInfoName, "deg", "0.0", "", 24, 3006);
            // 数値属性 自動操舵測定値 生成
            AutoSteerMeasuredValueInfo = new NumericAttributeInfo(AutoSteerMeasuredValueInfoName, "deg", "0.0", "", 25, 3007);
            // 数値属性 自動操舵オフセット積分値 生成
            AutoSteerOffsetIntegralInfo = new NumericAttributeInfo(AutoSteerOffsetIntegralInfoName, "", "0.0", "", 26, 3008);
            // 数値属性 自動操舵対象の誘導線のインデックス 生成
            AutoDriveIndexOnPathInfo = new NumericAttributeInfo(AutoDriveIndexOnPathInfoName, "", "0", "", 27, 3009);

            // Steering encoder attributes, numbered 3100 to 3107 and ordered 28 to 35, shared by
            // every steer type as Update's switch shows.
            AutoSteerEncoderPositionFeedbackEnabledInfo = new NumericAttributeInfo(AutoSteerEncoderPositionFeedbackEnabledInfoName, "", "0", "", 28, 3100);
            AutoSteerControlStatusInfo = new NumericAttributeInfo(AutoSteerControlStatusInfoName, "", "0", "", 29, 3101);
            AutoSteerEncoderRawPositionInfo = new NumericAttributeInfo(AutoSteerEncoderRawPositionInfoName, "", "0", "", 30, 3102);
            AutoSteerEncoderCenterPositionInfo = new NumericAttributeInfo(AutoSteerEncoderCenterPositionInfoName, "", "0", "", 31, 3103);
            AutoSteerEncoderPositionLimitInfo = new NumericAttributeInfo(AutoSteerEncoderPositionLimitInfoName, "", "0", "", 32, 3104);
            AutoSteerEncoderPositionMinInfo = new NumericAttributeInfo(AutoSteerEncoderPositionMinInfoName, "", "0", "", 33, 3105);
            AutoSteerEncoderPositionMaxInfo = new NumericAttributeInfo(AutoSteerEncoderPositionMaxInfoName, "", "0", "", 34, 3106);
            AutoSteerEncoderCommandPositionInfo = new NumericAttributeInfo(AutoSteerEncoderCommandPositionInfoName, "", "0", "", 35, 3107);
        }

        /// <summary>
        /// Creates four attributes that together hold 64 section states, 16 bits each.
        /// </summary>
        private void GuidanceControllerSectionControll()
        {
            // 数値属性 セクション状態リスト情報 生成
            // 内容は64セクション分の状態を16ビットずつ4つに分離したもの
            SectionControlSectionStatusListInfo = new NumericAttributeInfo[4];
            // The order continues from 35, the last value used by the encoder attributes, and the
            // numbers start at 3201.
            var infoOrder = 36;
            var infoNumber = 3201;
            // Yields SectionStatusList0 to SectionStatusList3 with order 36 to 39 and numbers 3201
            // to 3204.
            for (var i = 0; i < 4; i++)
            {
                SectionControlSectionStatusListInfo[i] = new NumericAttributeInfo($"{SectionControlSectionStatusListName}{i}", "", "0", "", infoOrder, infoNumber);
                infoOrder++;
                infoNumber++;
            }
        }

        /// <summary>
        /// Collects every attribute info into the recorder, which Update then addresses by these
        /// same instances as TrackPointAttribute keys.
        /// </summary>
        private void GuidanceControllerNumericAttribute()
        {
            // 数値属性リスト
            var numericAttributeInfoList = new List<NumericAttributeInfo>(new[]
            {
                SingleAntennaHeadingInfo,
                MultiAntennaHeadingInfo,
                DirectionInfo,
                WorkWidthInfo,
                HeadingInfo,
                IndexInfo,
                IsWorkingInfo,
                HeightInfo,
                SpeedInfo,
                RollInfo,
                PitchInfo,
                SlantInfo,
                AccelXInfo,
                AccelYInfo,
                AccelZInfo,
                GyroXInfo,
                GyroYInfo,
                GyroZInfo,
                RefLineExistsInfo,
                GuidanceErrorInfo,
                GuidanceHeadingErrorInfo,
                GnssStatusInfo,
                GnssNumOfSatsInfo,
                AutoSteerModeInfo,
                AutoSteerCommandValueInfo,
                AutoSteerMeasuredValueInfo,
                AutoSteerOffsetIntegralInfo,
                AutoDriveIndexOnPathInfo,
                AutoSteerEncoderPositionFeedbackEnabledInfo,
                AutoSteerControlStatusInfo,
                AutoSteerEncoderRawPositionInfo,
                AutoSteerEncoderCenterPositionInfo,
                AutoSteerEncoderPositionLimitInfo,
                AutoSteerEncoderPositionMinInfo,
                AutoSteerEncoderPositionMaxInfo,
                AutoSteerEncoderCommandPositionInfo,
            });
            // Appended after the 36 fixed infos, giving 40 attributes in total; index i here
            // matches SectionControlSectionStatusListInfo[i] written at the end of Update.
            for (var i = 0; i < 4; i++)
            {
                numericAttributeInfoList.Add(SectionControlSectionStatusListInfo[i]);
            }

            // 作業状態記録用インスタンス生成 ->オーナー設定は後段で行う
            TaskRecorderModule = new TaskControllerModule(numericAttributeInfoList.ToArray());
            // Unlike the implement, auto-drive and field-maker modules, whose parents are swapped
            // per frame, the recorder always follows the implement module.
            TaskRecorderModule.ParentMobileModule = ImplementModule;
        }

        /// <summary>
        /// 状態を更新するメソッド
        /// </summary>
        /// <param name="elapsedTime">前回測位装置から受けとった情報を前回更新してから経過した時間（秒）</param>
        /// <param name="handler">PositionAndAttitudeデータ受信機能</param>
        /// <param name="simulated">シミュレーション運転中かどうか</param>
        public void Update(int elapsedTime, IPositionAndAttitudeHandler handler, bool simulated)
        {
            // Settings are copied into the modules on every call, so edits to the current
            // implement, auto-steer or vehicle setting take effect on the next Update; these reads
            // have no null fallback, unlike the constructor's.
            ImplementModule.WorkWidth = (float)Settings.CurrentImplementSetting.WorkWidth;
            AutoDriveModule.GuidanceInterval = (float)Settings.CurrentImplementSetting.GuidanceInterval;

            AutoDriveModule.MaxSteeringAngleOnWorking = (float)Settings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking;
            AutoDriveModule.SteeringCenterOffset = (float)Settings.CurrentAutoSteerSetting.CenterOffset;
            AutoDriveModule.SteerDeadZone = (float)Settings.CurrentAutoSteerSetting.DeadZone;
            AutoDriveModule.VariableRateParams = Settings.CurrentAutoSteerSetting.VariableRateParams;
            AutoDriveModule.WheelBase = Settings.CurrentAutoSteerSetting.WheelBase;
            AutoDriveModule.SightPointOffset = Settings.CurrentAutoSteerSetting.SightPointOffset;
            AutoDriveModule.AdvanceTime = Settings.CurrentAutoSteerSetting.ForecastingTime;
            AutoDriveModule.SteeringAnglePGainHigh = Settings.CurrentAutoSteerSetting.ParamPGainHigh;
            AutoDriveModule.SteeringAnglePGain = Settings.CurrentAutoSteerSetting.ParamPGain;
            AutoDriveModule.SteeringAngleIGainHigh = Settings.CurrentAutoSteerSetting.ParamIGainHigh;
            AutoDriveModule.SteeringAngleIGain = Settings.CurrentAutoSteerSetting.ParamIGain;
            AutoDriveModule.SteeringAngleDGain = Settings.CurrentAutoSteerSetting.ParamDGain;
            AutoDriveModule.MaxSteeringAngleAutoAdjustment = Settings.CurrentAutoSteerSetting.MaxSteeringAngleAutoAdjustment;
            AutoDriveModule.RefPointType = Settings.CurrentAutoSteerSetting.RefPointType;
            // Property names such as TractorImplmentHitchPointRear are used as declared; the hitch
            // and implement center positions come from the vehicle and implement settings.
            AutoDriveModule.TractorImplmentHitchPointRear = Settings.CurrentVehicleSetting.RearHitchRefPosition;
            AutoDriveModule.ImplmentCenterPointFromTractorHitchRear = Settings.CurrentImplementSetting.ImplementCenterPosition;
			AutoDriveModule.SteeringSystem = Settings.CurrentAutoSteerSetting.SteeringSystem;

            // デバックモードなら作業機情報モジュールはシミュレーション情報モジュールを状態取得元として運用する
            if (simulated)
            {
                // In simulation, the implement, auto-drive and field-maker modules all take
                // SimulatedTractorModule as their source, so the real TractorModule is not
                // advanced in this frame.
                ImplementModule.ParentMobileModule = SimulatedTractorModule;

                //走行モードも切り替える
                AutoDriveModule.ParentMobileModule = SimulatedTractorModule;
                FieldMakerModule.ParentMobileModule = SimulatedTractorModule;

                // Only the selected tractor module runs DoTasks, and it runs before the implement
                // and auto-drive modules so that the modules fed from it run after it in the same
                // frame.
                SimulatedTractorModule.DoTasks(elapsedTime, handler);
            }
            else
            {
                // 本番モードなら作業機情報モジュールは実測情報モジュールを状態取得元として運用する
                ImplementModule.ParentMobileModule = TractorModule;

                //走行モードも切り替える
                AutoDriveModule.ParentMobileModule = TractorModule;
                FieldMakerModule.ParentMobileModule = TractorModule;

                // Live counterpart of the simulated branch; the same three modules are pointed at
                // TractorModule before it runs.
                TractorModule.DoTasks(elapsedTime, handler);
            }
            // The implement runs before auto-drive, and the section manager runs after both, so
            // section status reflects this frame's implement state.
            ImplementModule.DoTasks(elapsedTime, handler);
            AutoDriveModule.DoTasks(elapsedTime, handler);

            // セクション状態更新
            SectionGuidanceManager.UpdateSectionStatus();

            // 記録データの更新
            var gnssProperties = handler.CalculatedGnssProperties;

            // Headings that are not available (null) are recorded as 0.
            TaskRecorderModule.TrackPointAttribute[SingleAntennaHeadingInfo] = gnssProperties.SingleAntennaHeading ?? 0;
            TaskRecorderModule.TrackPointAttribute[MultiAntennaHeadingInfo] = gnssProperties.MultiAntennaHeading ?? 0;
            // The direction enum is stored as its integer value.
            TaskRecorderModule.TrackPointAttribute[DirectionInfo] = (int)handler.Direction;
            TaskRecorderModule.TrackPointAttribute[WorkWidthInfo] = ImplementModule.WorkWidth;
            TaskRecorderModule.TrackPointAttribute[HeadingInfo] = ImplementModule.MobileStatus.Heading;
            TaskRecorderModule.TrackPointAttribute[IndexInfo] = ImplementModule.Index;
            TaskRecorderModule.TrackPointAttribute[IsWorkingInfo] = ImplementModule.IsWorking ? 1 : 0;
            // Height is the Z of the implement's position, and speed is the single-antenna
            // velocity from the handler's GNSS properties.
            TaskRecorderModule.TrackPointAttribute[HeightInfo] = (float)ImplementModule.MobileStatus.Position.Z;
            TaskRecorderModule.TrackPointAttribute[SpeedInfo] = handler.CalculatedGnssProperties.SingleAntennaVelocity;

            var refLine = AutoDriveModule.RefLine;
            // Reference-line presence is 1 only when a line object exists and reports
            // RefLineExists; otherwise both guidance errors below are forced to 0.
            TaskRecorderModule.TrackPointAttribute[RefLineExistsInfo] = (refLine != null && refLine.RefLineExists) ? 1 : 0;
            // The lateral error is also 0 when a line exists but the service has no SideError
            // value yet.
            var guidanceError = (refLine != null && refLine.RefLineExists) ? ((NaviService.SideError is null) ? 0 : (float)NaviService.SideError.Value) : 0;
            TaskRecorderModule.TrackPointAttribute[GuidanceErrorInfo] = guidanceError;
            var guidanceHeadingError = (refLine != null && refLine.RefLineExists) ? (float)AutoDriveModule.HeadingOffset : 0;
            TaskRecorderModule.TrackPointAttribute[GuidanceHeadingErrorInfo] = guidanceHeadingError;
            // Roll is taken from Angle.Y and Pitch from Angle.X; the slant calculation below uses
            // the same axis pairing.
            TaskRecorderModule.TrackPointAttribute[RollInfo] = (float)ImplementModule.MobileStatus.Angle.Y;
            TaskRecorderModule.TrackPointAttribute[PitchInfo] = (float)ImplementModule.MobileStatus.Angle.X;
            // Acceleration is the device's ImuAccel, while the gyro values come from
            // ImuGyroCalibrated, read once into imuGyro for all three axes.
            TaskRecorderModule.TrackPointAttribute[AccelXInfo] = (float)NaviService.AgriBusDevice.ImuAccel.X;
            TaskRecorderModule.TrackPointAttribute[AccelYInfo] = (float)NaviService.AgriBusDevice.ImuAccel.Y;
            TaskRecorderModule.TrackPointAttribute[AccelZInfo] = (float)NaviService.AgriBusDevice.ImuAccel.Z;
            var imuGyro = NaviService.AgriBusDevice.ImuGyroCalibrated;
            TaskRecorderModule.TrackPointAttribute[GyroXInfo] = (float)imuGyro.X;
            TaskRecorderModule.TrackPointAttribute[GyroYInfo] = (float)imuGyro.Y;
            TaskRecorderModule.TrackPointAttribute[GyroZInfo] = (float)imuGyro.Z;
            TaskRecorderModule.TrackPointAttribute[GnssStatusInfo] = (float)handler.CalculatedGnssProperties.GnssStatus;
            TaskRecorderModule.TrackPointAttribute[GnssNumOfSatsInfo] = (float)handler.CalculatedGnssProperties.NumOfSats;
            TaskRecorderModule.TrackPointAttribute[AutoSteerModeInfo] = (float)NaviService.AgriBusDevice.AutoDriveSteerType;
            // With no steering target the command is recorded as 0 rather than left at its
            // previous value.
            if (this.AutoDriveModule.SteeringAngle.TargetValue.HasValue)
            {
                TaskRecorderModule.TrackPointAttribute[AutoSteerCommandValueInfo] = (float)this.AutoDriveModule.SteeringAngle.TargetValue.Value;
            }
            else
            {
                TaskRecorderModule.TrackPointAttribute[AutoSteerCommandValueInfo] = 0;
            }
            // The measured steering angle is divided by 10; for example a SteerAngle of 125 is
            // stored as 12.5.
            TaskRecorderModule.TrackPointAttribute[AutoSteerMeasuredValueInfo] = NaviService.AgriBusDevice.MamSteerStatus.SteerAngle / 10f;
            TaskRecorderModule.TrackPointAttribute[AutoSteerOffsetIntegralInfo] = (float)this.AutoDriveModule.GainedOffsetIntegral;
            TaskRecorderModule.TrackPointAttribute[AutoDriveIndexOnPathInfo] = (float)this.AutoDriveModule.TargetSearchStartIndex;

            // The eight encoder attributes are filled from whichever steer status matches the
            // device's steer type, so every field gets a value each frame whatever the type.
            switch (NaviService.AgriBusDevice.AutoDriveSteerType)
            {
                case AutoDriveSteerTypeEnum.Hexagon:
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionFeedbackEnabledInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderPositionFeedbackEnabled;
                    // Control status is 1 only when ControlStatus equals exactly 1; any other
                    // value is recorded as 0.
                    TaskRecorderModule.TrackPointAttribute[AutoSteerControlStatusInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.ControlStatus == 1 ? 1 : 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderRawPositionInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderRawPosition;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderCenterPositionInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderCenterPosition;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionLimitInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderPositionLimit;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionMinInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderPositionMin;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionMaxInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderPositionMax;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderCommandPositionInfo] = NaviService.AgriBusDevice.HxgnSteerStatus.EncoderCommandPosition;
                    break;
                case AutoDriveSteerTypeEnum.KeyaRevA:
                case AutoDriveSteerTypeEnum.KeyaRevB:
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionFeedbackEnabledInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderCountResponseEnabled;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerControlStatusInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.ControlStatus ? 1 : 0;
                    // Keya encoder counts are scaled by 36/1000 before storage; for example a raw
                    // count of 2500 becomes 90.
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderRawPositionInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderRawCountCurrent * 36.0f / 1000.0f;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderCenterPositionInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderRawCountCenter * 36.0f / 1000.0f;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionLimitInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderRawCountLimit * 36.0f / 1000.0f;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionMinInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderRawCountMin * 36.0f / 1000.0f;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionMaxInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderRawCountMax * 36.0f / 1000.0f;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderCommandPositionInfo] = NaviService.AgriBusDevice.KeyaSteerStatus.EncoderRawCountTarget * 36.0f / 1000.0f;
                    break;
                // Any other steer type writes 0 to all eight encoder attributes.
                default:
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionFeedbackEnabledInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerControlStatusInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderRawPositionInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderCenterPositionInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionLimitInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionMinInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderPositionMaxInfo] = 0;
                    TaskRecorderModule.TrackPointAttribute[AutoSteerEncoderCommandPositionInfo] = 0;
                    break;
            }

            // 作業見える化用
            var imm = ImplementModule.TrackModule.Shape;
            GeoPoint g1 = null;
            GeoPoint g2 = null;
            var valueGot = false;

            // Points are read under the shape's removal lock so the count check and both index
            // reads see the same list; only the references are copied inside the lock, and the
            // geometry is computed outside it.
            lock (imm.GeoPointRemovingSyncRoot)
            {
                // With fewer than two points there is no segment, so area and overlap are skipped
                // for this frame.
                if (imm.Count < 2)
                    valueGot = false;
                else
                {
                    valueGot = true;
                    g1 = imm[imm.Count - 1];
                    g2 = imm[imm.Count - 2];
                }
            }

            // Area and overlap are counted only while the implement is working.
            if (valueGot && ImplementModule.IsWorking)
            {
                var workWidth = ImplementModule.WorkWidth;
                var useSectionControl = NaviService.NaviSettings.CurrentImplementSetting.UseSectionControl;
                var numOfSec = NaviService.NaviSettings.CurrentImplementSetting.NumOfSections;

                var secWidthList = new List<double>();
                // Reads the first NumOfSections entries of SectionWidthList, so that list must
                // hold at least that many widths.
                for (var si = 0; si < numOfSec; si++)
                {
                    secWidthList.Add(NaviService.NaviSettings.CurrentImplementSetting.SectionWidthList[si]);
                }
                // With section control on, the effective width is the sum of the section widths;
                // for example sections of 1.5, 2.0 and 1.5 give 5.0 instead of the implement's
                // WorkWidth.
                if (useSectionControl) { workWidth = (float)secWidthList.Sum(item => item); }


                // The implement is treated as centred on the track point, half the width on each
                // side.
                var leftWidth = workWidth / 2.0f;
                var rightWidth = workWidth / 2.0f;

                // Headings are read back from the stored attributes of the two points; g1 is the
                // newest and g2 the one before it.
                var hd1 = imm.GetNumericAttributeValueFromName(g1, GuidanceController.HeadingInfoName);
                var ww2 = imm.GetNumericAttributeValueFromName(g2, GuidanceController.WorkWidthInfoName);
                var hd2 = imm.GetNumericAttributeValueFromName(g2, GuidanceController.HeadingInfoName);
                // A zero or negative width gives no area and no overlap.
                if (workWidth > 0)
                {
                    double totalArea = 0;
                    try
                    {
                        // Rotating (±half width, 0, 0) about Z by the heading in radians gives
                        // each point's right and left edge offsets. v1 and v2 are the newest
                        // point's edges and f1 and f2 the previous point's edges, all relative to
                        // g2.
                        var m1 = Matrix3.RotateAroundAxisZ(hd1 * (Math.PI / 180));
                        var vg1 = g1.UtmPoint - g2.UtmPoint;
                        var v1 = vg1 + m1 * new Vector3(rightWidth, 0, 0);
                        var v2 = vg1 + m1 * new Vector3(-leftWidth, 0, 0);

                        var m2 = Matrix3.RotateAroundAxisZ(hd2 * (Math.PI / 180));
                        var f1 = m2 * new Vector3(rightWidth, 0, 0);
                        var f2 = m2 * new Vector3(-leftWidth, 0, 0);

                        vg1.Z = 0;
                        // The swept strip is the quadrilateral f2, f1, v1, v2, split into two
                        // triangles that share f2.
                        var dc = f1 - f2;
                        var d1 = v1 - f2;
                        var d2 = v2 - f2;

                        // Each triangle's area is half the Z of the product of its two edge
                        // vectors. Example: heading 0, width 2 and g1 3 m north of g2 give
                        // f1=(1,0), f2=(-1,0), v1=(1,3) and v2=(-1,3); the triangles give 6/2 and
                        // 6/2, so the total is 6 = 2 × 3.
                        totalArea += (Vector3.OuterProduct(dc, d1)).Z / 2;
                        totalArea += (Vector3.OuterProduct(d1, d2)).Z / 2;
                        // The absolute value makes the area positive whichever way the heading
                        // rotates the edges.
                        totalArea = Math.Abs(totalArea);
                    }
                    catch (OverflowException)
                    {
                    }
                    finally
                    {
                        // Runs even after an OverflowException; a NaN, infinite, or
                        // larger-than-4000 result is replaced by 0 so that one bad step adds
                        // nothing.
                        if (double.IsNaN(totalArea) || double.IsInfinity(totalArea) || totalArea > 4000)
                        {
                            totalArea = 0;
                        }
                    }


                    // Overlap is added only while OverlappedAreaCounter lags WorkedAreaCounter,
                    // and each addition closes that gap by one.
                    if (ImplementModule.WorkedAreaCounter > ImplementModule.OverlappedAreaCounter)
                    {
                        double collisionRate = 0;
                        // The collision rate is the summed length of the collision ranges; for
                        // example [0.0, 0.25] and [0.5, 0.75] give 0.5.
                        SectionGuidanceManager.CurrentSectionControlData.CollisionStatus.RangeList.ForEach(range =>
                        {
                            collisionRate += range.High - range.Low;
                        });
                        // Overlap for this step is the strip area scaled by that rate; with the 6
                        // m² strip above and a rate of 0.5 it is 3 m².
                        var c = totalArea * collisionRate;

                        // FromOut状態でないならアトリビュートを作成する→デモモードのときは除く
                        if (!ImplementModule.IsInDemoMode && ImplementModule.IsValidOffset)
                        {
                            // The current and total overlap and the counter change together, so
                            // the counter only advances when area is actually added.
                            ImplementModule.OverlappedArea += c;
                            ImplementModule.TotalOverlappedArea += c;
                            ImplementModule.OverlappedAreaCounter += 1;
                        }
                    }
                }
            }

            // セクションの状態をビット化したものをrecord変数に格納
            var section10_00_status = 0;
            var section11_20_status = 0;
            var section21_30_status = 0;
            var section31_40_status = 0;
            // Packs SectionStatus[0..63] into four integers: status index g*16+i sets bit i of
            // group g when it is On. For example sections 0 and 2 On give 1+4=5 in the first
            // group, and section 17 On gives 2 in the second; SectionStatus must hold at least 64
            // entries.
            var sectionStatusMag = 1;
            for (var i = 0; i < 16; i++)
            {
                section10_00_status += (SectionGuidanceManager.CurrentSectionControlData.SectionStatus[0 + i] == SectionGuidanceManager.SectionStatusEnum.On ? 1 : 0) * sectionStatusMag;
                section11_20_status += (SectionGuidanceManager.CurrentSectionControlData.SectionStatus[16 + i] == SectionGuidanceManager.SectionStatusEnum.On ? 1 : 0) * sectionStatusMag;
                section21_30_status += (SectionGuidanceManager.CurrentSectionControlData.SectionStatus[32 + i] == SectionGuidanceManager.SectionStatusEnum.On ? 1 : 0) * sectionStatusMag;
                section31_40_status += (SectionGuidanceManager.CurrentSectionControlData.SectionStatus[48 + i] == SectionGuidanceManager.SectionStatusEnum.On ? 1 : 0) * sectionStatusMag;
                sectionStatusMag *= 2;
            }
            // Each packed value uses at most 16 bits and is written to the attribute created with
            // the same index in GuidanceControllerSectionControll.
            TaskRecorderModule.TrackPointAttribute[SectionControlSectionStatusListInfo[0]] = section10_00_status;    //int型 32bit
            TaskRecorderModule.TrackPointAttribute[SectionControlSectionStatusListInfo[1]] = section11_20_status;    //int型 32bit
            TaskRecorderModule.TrackPointAttribute[SectionControlSectionStatusListInfo[2]] = section21_30_status;    //int型 32bit
            TaskRecorderModule.TrackPointAttribute[SectionControlSectionStatusListInfo[3]] = section31_40_status;    //int型 32bit

            // ピッチ＆ロールから作業機傾斜を算出
            // https://planetcalc.com/8803/ の逆算
            var nx = Matrix3.RotateAroundAxisY(ImplementModule.MobileStatus.Angle.Y * (Math.PI / 180)) * new Vector3(1, 0, 0);
            // The x unit vector is rotated about Y by Angle.Y and the y unit vector about X by
            // Angle.X, giving the two tilted axes of the implement's plane; their normalized
            // product is that plane's normal.
            var ny = Matrix3.RotateAroundAxisX(ImplementModule.MobileStatus.Angle.X * (Math.PI / 180)) * new Vector3(0, 1, 0);
            var nn = Vector3.OuterProduct(nx, ny).Normalize();
            // The horizontal length of the unit normal is the sine of the tilt from vertical.
            // Example: Angle.X of 30 and Angle.Y of 0 give a normal with horizontal length 0.5,
            // and asin(0.5) is 30 degrees; a level implement gives 0.
            var targetXY = Math.Sqrt(Math.Pow(nn.X, 2) + Math.Pow(nn.Y, 2));
            // A non-finite length is replaced by 0, so the slant is recorded as 0 degrees instead
            // of NaN.
            if (!Double.IsFinite(targetXY))
            {
                targetXY = 0;
            }
            // Converted to degrees. Slant is the last attribute set before the task recorder runs,
            // and the recorder's DoTasks stores what was assigned in this call, so any new
            // attribute must be written before it.
            var slantValue = Math.Asin(targetXY) * 180 / Math.PI;
            TaskRecorderModule.TrackPointAttribute[SlantInfo] = (float)slantValue;

            // 作業記録更新なので一番最後でやる
            TaskRecorderModule.DoTasks(elapsedTime, handler);

            // 車両設定ウィザード処理
            VehicleSettingsAssistant.Update(elapsedTime);
        }
    }

}

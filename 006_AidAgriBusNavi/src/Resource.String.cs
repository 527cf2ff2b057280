#pragma warning disable 1591


namespace Aid.AgriBusNavi {
	public partial class Resource {
		
		public partial class String {
			
			/// <summary>
			/// The first declared constant is not the lowest. Its 2131756096 opens the lowercase
			/// block, one above WorkReportYear (2131756095), the last capitalized value.
			/// Declaration order mixes the two blocks, so reading down the listing does not give
			/// ascending numbers.
			/// </summary>
			public const int abc_action_bar_home_description = 2131756096;
			
			/// <summary>
			/// Because these are const fields, their values are copied into the compiled code of
			/// every caller. A caller compiled against different numbers keeps its old copies, so
			/// any change here needs every dependent assembly rebuilt.
			/// </summary>
			public const int abc_action_bar_up_description = 2131756097;
			
			/// <summary>
			/// Resource and String are both partial, so other declarations may add constants to the
			/// same class. Declaring any name shown here a second time in another part would be a
			/// compile error.
			/// </summary>
			public const int abc_action_menu_overflow_description = 2131756098;
			
			/// <summary>
			/// These fields are constant expressions, so they can serve as case labels and
			/// attribute arguments. Two case labels that name constants with equal values in one
			/// switch would not compile.
			/// </summary>
			public const int abc_action_mode_done = 2131756099;
			
			/// <summary>
			/// The numbers follow the character-code order of the names, while the declarations do
			/// not. After "abc_activity" this name continues with 'c' (code 99) and the next one
			/// with '_' (code 95). So the next line gets 2131756100 and this one 2131756101, even
			/// though it is declared first.
			/// </summary>
			public const int abc_activitychooserview_choose_application = 2131756101;
			
			public const int abc_activity_chooser_view_see_all = 2131756100;
			
			public const int abc_capital_off = 2131756102;
			
			public const int abc_capital_on = 2131756103;
			
			/// <summary>
			/// The nine abc_menu_*_shortcut_label constants, alt to sym, take consecutive values
			/// 2131756104 to 2131756112; ctrl is 2131756105 and shift 2131756110. They are
			/// consecutive only because no other name sorts between them, so refer to each by name
			/// rather than offsetting from the first.
			/// </summary>
			public const int abc_menu_alt_shortcut_label = 2131756104;
			
			public const int abc_menu_ctrl_shortcut_label = 2131756105;
			
			public const int abc_menu_delete_shortcut_label = 2131756106;
			
			public const int abc_menu_enter_shortcut_label = 2131756107;
			
			public const int abc_menu_function_shortcut_label = 2131756108;
			
			public const int abc_menu_meta_shortcut_label = 2131756109;
			
			public const int abc_menu_shift_shortcut_label = 2131756110;
			
			public const int abc_menu_space_shortcut_label = 2131756111;
			
			public const int abc_menu_sym_shortcut_label = 2131756112;
			
			public const int abc_prepend_shortcut_label = 2131756113;
			
			/// <summary>
			/// The five abc_searchview_description_* constants take 2131756115 to 2131756119.
			/// abc_search_hint, declared after them, has the smaller 2131756114, because after
			/// "abc_search" its '_' (95) sorts before 'v' (118).
			/// </summary>
			public const int abc_searchview_description_clear = 2131756115;
			
			public const int abc_searchview_description_query = 2131756116;
			
			public const int abc_searchview_description_search = 2131756117;
			
			public const int abc_searchview_description_submit = 2131756118;
			
			public const int abc_searchview_description_voice = 2131756119;
			
			public const int abc_search_hint = 2131756114;
			
			/// <summary>
			/// The two share-action names differ only by the "_application" suffix. The shorter
			/// name is a prefix of the longer one, so it sorts first and takes 2131756120 against
			/// 2131756121.
			/// </summary>
			public const int abc_shareactionprovider_share_with = 2131756120;
			
			public const int abc_shareactionprovider_share_with_application = 2131756121;
			
			public const int abc_toolbar_collapse_description = 2131756122;
			
			/// <summary>
			/// Holds 2131755008, the lowest value in the class. Every capitalized name lies between
			/// this and 2131756095, and every lowercase name lies above that. A value's range
			/// therefore tells which kind of name it belongs to.
			/// </summary>
			public const int AboutConnectCloseButton = 2131755008;
			
			public const int AboutConnectSignInButton = 2131755009;
			
			public const int AboutGnssDevicesCheckBox = 2131755010;
			
			public const int AboutGnssDevicesCloseButton = 2131755011;
			
			public const int AboutGnssDevicesGotoWebButton = 2131755012;
			
			public const int AboutStandardPlanCloseButton = 2131755013;
			
			public const int AboutThisSoftwareDescription = 2131755014;
			
			public const int AccountFragmentCancelStandardPlan = 2131755015;
			
			public const int AccountFragmentChangeUserInfoOnWeb = 2131755016;
			
			public const int AccountFragmentJoinAtDate = 2131755017;
			
			public const int AccountFragmentManagePlan = 2131755018;
			
			public const int AccountFragmentMyBaseStationOnWeb = 2131755019;
			
			public const int AccountFragmentReadArticle = 2131755020;
			
			public const int AccountFragmentStandardInfoStatus = 2131755021;
			
			/// <summary>
			/// The four AccountFragmentStandardInfoStatus constants ending in E, M, T and Y take
			/// 2131755022 through 2131755025 in that letter order. They follow the unsuffixed
			/// AccountFragmentStandardInfoStatus at 2131755021, whose name is a prefix of all four.
			/// </summary>
			public const int AccountFragmentStandardInfoStatusE = 2131755022;
			
			public const int AccountFragmentStandardInfoStatusM = 2131755023;
			
			public const int AccountFragmentStandardInfoStatusT = 2131755024;
			
			public const int AccountFragmentStandardInfoStatusY = 2131755025;
			
			public const int AccountFragmentStandardPlanIntroduce = 2131755026;
			
			public const int AccountFragmentSubscription = 2131755027;
			
			public const int AccountFragmentSyncProgress = 2131755028;
			
			public const int AccountFragmentTab1Title = 2131755029;
			
			public const int AccountFragmentTab2Title = 2131755030;
			
			public const int AccountFragmentToolbar = 2131755031;
			
			public const int AccountFragmentUserInfoTitleE = 2131755032;
			
			public const int AccountFragmentUserInfoTitleG = 2131755033;
			
			/// <summary>
			/// Lowercase names such as the three ads_*_unit_id constants are declared among
			/// capitalized ones but numbered in the upper block. ads_banner_unit_id is 2131756123,
			/// while the constants declared just above and below it hold 2131755033 and 2131755034.
			/// </summary>
			public const int ads_banner_unit_id = 2131756123;
			
			public const int ads_interstitial_unit_id = 2131756124;
			
			public const int ads_native_unit_id = 2131756125;
			
			public const int AfterFinishNaviFormActivityChangeOperationType = 2131755034;
			
			public const int AfterFinishNaviFormActivityComplete = 2131755035;
			
			public const int AfterFinishNaviFormActivityError = 2131755036;
			
			public const int AfterFinishNaviFormActivityMerge = 2131755037;
			
			public const int AfterFinishNaviFormActivityMergeConfirm = 2131755038;
			
			public const int AfterFinishNaviFormActivityOperationType = 2131755039;
			
			public const int AfterFinishNaviFormActivityRestartDesc = 2131755040;
			
			public const int AfterFinishNaviFormActivityRestartTitle = 2131755041;
			
			public const int AfterFinishNaviFormActivitySubTitle = 2131755042;
			
			public const int AfterFinishNaviFormActivityToolbarTitle = 2131755043;
			
			public const int AgreeTerms = 2131755044;
			
			/// <summary>
			/// agribus (2131756126) and the AgriBusConnect* constants right after it (2131755045 to
			/// 2131755057) differ by more than a thousand, although the spellings match apart from
			/// letter case. The case of the first letter alone puts them in different blocks.
			/// </summary>
			public const int agribus = 2131756126;
			
			public const int agribuscaster = 2131756127;
			
			public const int AgriBusConnectChangePasswordFailure = 2131755045;
			
			public const int AgriBusConnectChangePasswordSuccess = 2131755046;
			
			public const int AgriBusConnectInquireQuitFailure = 2131755047;
			
			public const int AgriBusConnectInquireQuitSuccess = 2131755048;
			
			public const int AgriBusConnectResetPasswordFailure = 2131755049;
			
			public const int AgriBusConnectResetPasswordSuccess = 2131755050;
			
			public const int AgriBusConnectSignInFailure = 2131755051;
			
			public const int AgriBusConnectSignInSuccess = 2131755052;
			
			public const int AgriBusConnectSignOutConfirm = 2131755053;
			
			public const int AgriBusConnectSignOutFailure = 2131755054;
			
			public const int AgriBusConnectSignOutSuccess = 2131755055;
			
			public const int AgriBusConnectSignUpFailure = 2131755056;
			
			public const int AgriBusConnectSignUpSuccess = 2131755057;
			
			/// <summary>
			/// agribusg2 through agribusgplus take 2131756128 to 2131756133. agribusgautosteerh and
			/// agribusgautosteerm fall between them. agribusg2 comes first because the digit '2'
			/// (code 50) precedes every letter.
			/// </summary>
			public const int agribusg2 = 2131756128;
			
			public const int agribusgautosteerh = 2131756129;
			
			public const int agribusgautosteerm = 2131756130;
			
			public const int agribusgmini = 2131756131;
			
			public const int agribusgminir = 2131756132;
			
			public const int agribusgplus = 2131756133;
			
			/// <summary>
			/// The ten AgriBusGPlusFlashUpdate*Message constants run from 2131755058 (Canceled) to
			/// 2131755067 (UnknownError). They are ordered alphabetically by the middle word, so
			/// comparing these IDs says nothing about which state comes earlier in an update.
			/// </summary>
			public const int AgriBusGPlusFlashUpdateCanceledMessage = 2131755058;
			
			public const int AgriBusGPlusFlashUpdateCompletedMessage = 2131755059;
			
			public const int AgriBusGPlusFlashUpdateConnectionErrorMessage = 2131755060;
			
			public const int AgriBusGPlusFlashUpdateDataTransferErrorMessage = 2131755061;
			
			public const int AgriBusGPlusFlashUpdateDataTransferStartedMessage = 2131755062;
			
			public const int AgriBusGPlusFlashUpdateDeviceRebootingMessage = 2131755063;
			
			public const int AgriBusGPlusFlashUpdateNoResponseErrorMessage = 2131755064;
			
			public const int AgriBusGPlusFlashUpdateRebootErrorMessage = 2131755065;
			
			public const int AgriBusGPlusFlashUpdateStartedMessage = 2131755066;
			
			public const int AgriBusGPlusFlashUpdateUnknownErrorMessage = 2131755067;
			
			public const int agribusgtools = 2131756134;
			
			public const int agribusnavi = 2131756135;
			
			public const int agribusweb = 2131756136;
			
			public const int ApiError = 2131755068;
			
			/// <summary>
			/// appbar_scrolling_view_behavior (2131756137) is followed numerically by
			/// bottom_sheet_behavior (2131756138) and bottomsheet_action_expand_halfway
			/// (2131756139), which are declared much further down. Distance in the listing means
			/// nothing for the values.
			/// </summary>
			public const int appbar_scrolling_view_behavior = 2131756137;
			
			public const int AutoSetRefLineForField = 2131755069;
			
			public const int AutoSteerCheckDirectionVehicleMessage = 2131755070;
			
			public const int AutoSteerCommandValue_Name = 2131755071;
			
			public const int AutoSteerDetectedOverrideMessage = 2131755072;
			
			/// <summary>
			/// Every AutoSteerFaqDialogDetail name sorts before every AutoSteerFaqDialogMessage
			/// name. So Detail1 to Detail8 hold 2131755073 to 2131755080, and Message1 to Message8
			/// hold 2131755081 to 2131755088. Detail n and Message n are therefore 8 apart, for
			/// example Detail3 at 2131755075 and Message3 at 2131755083, but only while both series
			/// keep eight members.
			/// </summary>
			public const int AutoSteerFaqDialogDetail1 = 2131755073;
			
			public const int AutoSteerFaqDialogDetail2 = 2131755074;
			
			public const int AutoSteerFaqDialogDetail3 = 2131755075;
			
			public const int AutoSteerFaqDialogDetail4 = 2131755076;
			
			public const int AutoSteerFaqDialogDetail5 = 2131755077;
			
			public const int AutoSteerFaqDialogDetail6 = 2131755078;
			
			public const int AutoSteerFaqDialogDetail7 = 2131755079;
			
			public const int AutoSteerFaqDialogDetail8 = 2131755080;
			
			public const int AutoSteerFaqDialogMessage1 = 2131755081;
			
			public const int AutoSteerFaqDialogMessage2 = 2131755082;
			
			public const int AutoSteerFaqDialogMessage3 = 2131755083;
			
			public const int AutoSteerFaqDialogMessage4 = 2131755084;
			
			public const int AutoSteerFaqDialogMessage5 = 2131755085;
			
			public const int AutoSteerFaqDialogMessage6 = 2131755086;
			
			public const int AutoSteerFaqDialogMessage7 = 2131755087;
			
			public const int AutoSteerFaqDialogMessage8 = 2131755088;
			
			/// <summary>
			/// AutoSteerFaqDialogTitle follows Message8 at 2131755089 because "Title" sorts after
			/// "Message".
			/// </summary>
			public const int AutoSteerFaqDialogTitle = 2131755089;
			
			/// <summary>
			/// Names with the _Name suffix, such as AutoSteerMeasuredValue_Name at 2131755090, sort
			/// by full spelling like any other. The underscore only changes placement when the text
			/// before it matches another name exactly, as with ResetWorkedArea_Area further down.
			/// </summary>
			public const int AutoSteerMeasuredValue_Name = 2131755090;
			
			public const int AutoSteerNoMultiAntennaHeadingMessage = 2131755091;
			
			public const int AutoSteerNotRtkFixMessage = 2131755092;
			
			public const int AutoSteerOffsetIntegral_Name = 2131755093;
			
			public const int AutoSteerStartMessage = 2131755094;
			
			/// <summary>
			/// The AutoSteerStatus* constants run from 2131755095 to 2131755104. They are grouped
			/// by the word after "AutoSteerStatus": Alarm, AlertDialog, Connection, then the plain
			/// Title last at 2131755104.
			/// </summary>
			public const int AutoSteerStatusAlarmNoAlarm = 2131755095;
			
			public const int AutoSteerStatusAlarmTitle = 2131755096;
			
			public const int AutoSteerStatusAlertDialogTitle = 2131755097;
			
			public const int AutoSteerStatusConnectionConnected = 2131755098;
			
			public const int AutoSteerStatusConnectionMessageConnected = 2131755099;
			
			public const int AutoSteerStatusConnectionMessageDisconnected = 2131755100;
			
			public const int AutoSteerStatusConnectionMessageNotConnected = 2131755101;
			
			public const int AutoSteerStatusConnectionNotConnected = 2131755102;
			
			public const int AutoSteerStatusConnectionTitle = 2131755103;
			
			public const int AutoSteerStatusTitle = 2131755104;
			
			public const int AutoSteerStopMessage = 2131755105;
			
			/// <summary>
			/// The tuning-tips dialog repeats the FAQ layout. Detail1 to Detail8 are 2131755106 to
			/// 2131755113 and Message1 to Message8 are 2131755114 to 2131755121. So Detail5
			/// (2131755110) plus 8 gives Message5 (2131755118), and the Title follows at
			/// 2131755122.
			/// </summary>
			public const int AutoSteerTuningTipsDialogDetail1 = 2131755106;
			
			public const int AutoSteerTuningTipsDialogDetail2 = 2131755107;
			
			public const int AutoSteerTuningTipsDialogDetail3 = 2131755108;
			
			public const int AutoSteerTuningTipsDialogDetail4 = 2131755109;
			
			public const int AutoSteerTuningTipsDialogDetail5 = 2131755110;
			
			public const int AutoSteerTuningTipsDialogDetail6 = 2131755111;
			
			public const int AutoSteerTuningTipsDialogDetail7 = 2131755112;
			
			public const int AutoSteerTuningTipsDialogDetail8 = 2131755113;
			
			public const int AutoSteerTuningTipsDialogMessage1 = 2131755114;
			
			public const int AutoSteerTuningTipsDialogMessage2 = 2131755115;
			
			public const int AutoSteerTuningTipsDialogMessage3 = 2131755116;
			
			public const int AutoSteerTuningTipsDialogMessage4 = 2131755117;
			
			public const int AutoSteerTuningTipsDialogMessage5 = 2131755118;
			
			public const int AutoSteerTuningTipsDialogMessage6 = 2131755119;
			
			public const int AutoSteerTuningTipsDialogMessage7 = 2131755120;
			
			public const int AutoSteerTuningTipsDialogMessage8 = 2131755121;
			
			public const int AutoSteerTuningTipsDialogTitle = 2131755122;
			
			/// <summary>
			/// AutoSteerUnableToStartMessage (2131755123) and
			/// AutoSteerWithoutExternalPowerSupplyMessage (2131755124) close the AutoSteer range.
			/// That range began at AutoSteerCheckDirectionVehicleMessage (2131755070), just after
			/// AutoSetRefLineForField, because "AutoSe" sorts before "AutoSt".
			/// </summary>
			public const int AutoSteerUnableToStartMessage = 2131755123;
			
			public const int AutoSteerWithoutExternalPowerSupplyMessage = 2131755124;
			
			public const int BeforeCancelSubscriptionAboutStandardPlan = 2131755125;
			
			/// <summary>
			/// BeforeCancelSubscriptionFunction1 to Function5 are consecutive, 2131755126 to
			/// 2131755130, so Function1 plus 4 equals Function5. Code outside this class that keeps
			/// raw numbers instead of the names matches only while these values stay as listed.
			/// </summary>
			public const int BeforeCancelSubscriptionFunction1 = 2131755126;
			
			public const int BeforeCancelSubscriptionFunction2 = 2131755127;
			
			public const int BeforeCancelSubscriptionFunction3 = 2131755128;
			
			public const int BeforeCancelSubscriptionFunction4 = 2131755129;
			
			public const int BeforeCancelSubscriptionFunction5 = 2131755130;
			
			public const int BeforeCancelSubscriptionHowToCancelTextGoogle = 2131755131;
			
			public const int BeforeCancelSubscriptionHowToCancelTextStripe = 2131755132;
			
			public const int BeforeCancelSubscriptionHowToCancelTitle = 2131755133;
			
			public const int BeforeCancelSubscriptionManagePlanGoogle = 2131755134;
			
			public const int BeforeCancelSubscriptionManagePlanStripe = 2131755135;
			
			public const int BeforeCancelSubscriptionNoticeText1 = 2131755136;
			
			public const int BeforeCancelSubscriptionNoticeText2 = 2131755137;
			
			public const int BeforeCancelSubscriptionNoticeTitle = 2131755138;
			
			public const int BeforeCancelSubscriptionOpenAgriBusWeb = 2131755139;
			
			public const int BeforeCancelSubscriptionTitle1 = 2131755140;
			
			public const int BeforeCancelSubscriptionTitle2 = 2131755141;
			
			/// <summary>
			/// The BeforeStartNaviFormActivity* constants (2131755142 to 2131755145) are ordered
			/// GnssSourceText, RestartDescription, SyncConfirm, TutorialToLandScape, by the word
			/// after the shared prefix. The bare TutorialToLandScape is a separate constant at
			/// 2131756061.
			/// </summary>
			public const int BeforeStartNaviFormActivityGnssSourceText = 2131755142;
			
			public const int BeforeStartNaviFormActivityRestartDescription = 2131755143;
			
			public const int BeforeStartNaviFormActivitySyncConfirm = 2131755144;
			
			public const int BeforeStartNaviFormActivityTutorialToLandScape = 2131755145;
			
			/// <summary>
			/// BluetoothIsNotAvailable (2131755146) comes before the BluetoothSpp* run (2131755147
			/// to 2131755152) because 'I' sorts before 'S'.
			/// </summary>
			public const int BluetoothIsNotAvailable = 2131755146;
			
			public const int BluetoothSppDeviceConnected = 2131755147;
			
			public const int BluetoothSppDeviceFail = 2131755148;
			
			public const int BluetoothSppDeviceListActivityLabel = 2131755149;
			
			public const int BluetoothSppDeviceLost = 2131755150;
			
			public const int BluetoothSppDeviceSnackbarClose = 2131755151;
			
			public const int BluetoothSppDeviceSnackbarSetting = 2131755152;
			
			/// <summary>
			/// BottomNavigatioTaskRecoed gets 2131755153, one below BottomNavigationAccount. At the
			/// sixteenth character, 'T' (code 84) precedes 'n' (code 110). The four
			/// BottomNavigation* entries follow at 2131755154 to 2131755157.
			/// </summary>
			public const int BottomNavigatioTaskRecoed = 2131755153;
			
			public const int BottomNavigationAccount = 2131755154;
			
			public const int BottomNavigationDevice = 2131755155;
			
			public const int BottomNavigationField = 2131755156;
			
			public const int BottomNavigationHome = 2131755157;
			
			/// <summary>
			/// bottomsheet_action_expand_halfway is declared before bottom_sheet_behavior yet takes
			/// the larger 2131756139. After "bottom", the other name's '_' (95) sorts before 's'
			/// (115).
			/// </summary>
			public const int bottomsheet_action_expand_halfway = 2131756139;
			
			public const int bottom_sheet_behavior = 2131756138;
			
			public const int button_scan = 2131756140;
			
			public const int CampaignExternalAutoSteerPromote = 2131755158;
			
			public const int CampaignPromoteAction = 2131755159;
			
			public const int CancelButton = 2131755160;
			
			public const int ChangePasswordButton = 2131755161;
			
			public const int ChangePasswordTitle = 2131755162;
			
			/// <summary>
			/// The three character_counter_* constants take 2131756141 to 2131756143. They sit
			/// between button_scan (2131756140) and chip_text (2131756144) by the character order
			/// of the full names.
			/// </summary>
			public const int character_counter_content_description = 2131756141;
			
			public const int character_counter_overflowed_content_description = 2131756142;
			
			public const int character_counter_pattern = 2131756143;
			
			public const int CheckLocationModeDlgMessage = 2131755163;
			
			public const int CheckLocationModeDlgPositive = 2131755164;
			
			public const int CheckLocationModeDlgTitle = 2131755165;
			
			public const int chip_text = 2131756144;
			
			public const int clear_text_end_icon_content_description = 2131756145;
			
			/// <summary>
			/// Close holds 2131755166. It follows the CheckLocationModeDlg* constants (2131755163
			/// to 2131755165) because "Cl" sorts after "Ch".
			/// </summary>
			public const int Close = 2131755166;
			
			public const int CoachModeABButton = 2131755167;
			
			public const int CoachModeButtonComplete = 2131755168;
			
			public const int CoachModeButtonFinish = 2131755169;
			
			public const int CoachModeButtonStart = 2131755170;
			
			/// <summary>
			/// CoachModeDescriptionFormatBase and the other *FormatBase names are plain integer IDs
			/// like the rest. Nothing in this class marks them or checks what arguments their text
			/// expects.
			/// </summary>
			public const int CoachModeDescriptionFormatBase = 2131755171;
			
			/// <summary>
			/// CoachMode names with 1 and 2 suffixes each take two adjacent numbers: Drive,
			/// Epilogue, Prologue, GuidanceRefLineSettingDialog and
			/// GuidanceTaskRecordSettingDialog. For example, CoachModeDrive1 is 2131755172 and
			/// CoachModeDrive2 is 2131755173.
			/// </summary>
			public const int CoachModeDrive1 = 2131755172;
			
			public const int CoachModeDrive2 = 2131755173;
			
			public const int CoachModeEpilogue1 = 2131755174;
			
			public const int CoachModeEpilogue2 = 2131755175;
			
			public const int CoachModeGnssStatsDetailDialog = 2131755176;
			
			public const int CoachModeGuidanceRefLineSettingDialog1 = 2131755177;
			
			public const int CoachModeGuidanceRefLineSettingDialog2 = 2131755178;
			
			public const int CoachModeGuidanceTaskRecordSettingDialog1 = 2131755179;
			
			public const int CoachModeGuidanceTaskRecordSettingDialog2 = 2131755180;
			
			public const int CoachModeHelpDialog = 2131755181;
			
			public const int CoachModeMessage = 2131755182;
			
			public const int CoachModePrologue1 = 2131755183;
			
			public const int CoachModePrologue2 = 2131755184;
			
			/// <summary>
			/// CoachModeSlideButton (2131755185) has no digit, while its partner is
			/// CoachModeSlideButton2 (2131755186). The unsuffixed name is a prefix of the other, so
			/// it sorts first.
			/// </summary>
			public const int CoachModeSlideButton = 2131755185;
			
			public const int CoachModeSlideButton2 = 2131755186;
			
			/// <summary>
			/// The fifteen common_google_play_services_* constants are consecutive, from 2131756146
			/// (enable_button) to 2131756160 (wear_update_text). common_open_on_phone and the two
			/// common_signin_button_text entries follow at 2131756161 to 2131756163.
			/// </summary>
			public const int common_google_play_services_enable_button = 2131756146;
			
			public const int common_google_play_services_enable_text = 2131756147;
			
			public const int common_google_play_services_enable_title = 2131756148;
			
			public const int common_google_play_services_install_button = 2131756149;
			
			public const int common_google_play_services_install_text = 2131756150;
			
			public const int common_google_play_services_install_title = 2131756151;
			
			public const int common_google_play_services_notification_channel_name = 2131756152;
			
			public const int common_google_play_services_notification_ticker = 2131756153;
			
			public const int common_google_play_services_unknown_issue = 2131756154;
			
			public const int common_google_play_services_unsupported_text = 2131756155;
			
			public const int common_google_play_services_update_button = 2131756156;
			
			public const int common_google_play_services_update_text = 2131756157;
			
			public const int common_google_play_services_update_title = 2131756158;
			
			public const int common_google_play_services_updating_text = 2131756159;
			
			public const int common_google_play_services_wear_update_text = 2131756160;
			
			public const int common_open_on_phone = 2131756161;
			
			public const int common_signin_button_text = 2131756162;
			
			public const int common_signin_button_text_long = 2131756163;
			
			/// <summary>
			/// copy_toast_msg (2131756164) sits numerically between common_signin_button_text_long
			/// (2131756163) and default_web_client_id (2131756165). CurrentPasswordHint and the
			/// DaysFree entries are declared between them but take lower-block values.
			/// </summary>
			public const int copy_toast_msg = 2131756164;
			
			public const int CurrentPasswordHint = 2131755187;
			
			/// <summary>
			/// DaysFree30 (2131755188) comes before DaysFree7 (2131755189). Names compare character
			/// by character, so '3' sorts before '7' regardless of the numbers the digits form.
			/// </summary>
			public const int DaysFree30 = 2131755188;
			
			public const int DaysFree7 = 2131755189;
			
			public const int DefaultRefLineTypeCurved = 2131755190;
			
			public const int DefaultRefLineTypeStraight = 2131755191;
			
			public const int default_web_client_id = 2131756165;
			
			/// <summary>
			/// DemoField10_Name to DemoField17_Name hold 2131755192 to 2131755199, and
			/// DemoField1_Name to DemoField9_Name hold 2131755200 to 2131755208. This is because
			/// '0' (48) sorts before '_' (95). So DemoField1_Name + (n − 1) works for n up to 9.
			/// For n = 10 it gives 2131755209, which is DeviceFragmentAutoSteerIntroduce, not
			/// DemoField10_Name (2131755192).
			/// </summary>
			public const int DemoField10_Name = 2131755192;
			
			public const int DemoField11_Name = 2131755193;
			
			public const int DemoField12_Name = 2131755194;
			
			public const int DemoField13_Name = 2131755195;
			
			public const int DemoField14_Name = 2131755196;
			
			public const int DemoField15_Name = 2131755197;
			
			public const int DemoField16_Name = 2131755198;
			
			public const int DemoField17_Name = 2131755199;
			
			public const int DemoField1_Name = 2131755200;
			
			public const int DemoField2_Name = 2131755201;
			
			public const int DemoField3_Name = 2131755202;
			
			public const int DemoField4_Name = 2131755203;
			
			public const int DemoField5_Name = 2131755204;
			
			public const int DemoField6_Name = 2131755205;
			
			public const int DemoField7_Name = 2131755206;
			
			public const int DemoField8_Name = 2131755207;
			
			public const int DemoField9_Name = 2131755208;
			
			/// <summary>
			/// The DeviceFragment* constants run from 2131755209 to 2131755217. DeviceFwNeedUpdate
			/// follows at 2131755218 because, after "DeviceF", 'r' (114) sorts before 'w' (119).
			/// </summary>
			public const int DeviceFragmentAutoSteerIntroduce = 2131755209;
			
			public const int DeviceFragmentCenterTitle = 2131755210;
			
			public const int DeviceFragmentGMiniRIntroduce = 2131755211;
			
			public const int DeviceFragmentGnssSourceText = 2131755212;
			
			public const int DeviceFragmentGoToGooglePlay = 2131755213;
			
			public const int DeviceFragmentGtoolsDesc = 2131755214;
			
			public const int DeviceFragmentLauntGtools = 2131755215;
			
			public const int DeviceFragmentReadArticle = 2131755216;
			
			public const int DeviceFragmentToolbar = 2131755217;
			
			public const int DeviceFwNeedUpdate = 2131755218;
			
			/// <summary>
			/// DoSyncItemChoice takes 2131755219, below every DocForm* value, which start at
			/// 2131755220. At the third character, 'S' (83) sorts before 'c' (99).
			/// </summary>
			public const int DoSyncItemChoice = 2131755219;
			
			public const int DocFormAccountIsNotAvailableDueToDemoMode = 2131755220;
			
			public const int DocFormDeleteItemsDialogTitle = 2131755221;
			
			public const int DocFormDeleteItemsMessageFormatBase = 2131755222;
			
			public const int DocFormEmptyStateCreateNewField = 2131755223;
			
			public const int DocFormEmptyStateNoField = 2131755224;
			
			public const int DocFormEmptyStateNoRefLine = 2131755225;
			
			public const int DocFormEmptyStateNoTaskRecord = 2131755226;
			
			public const int DocFormFabClearFilter = 2131755227;
			
			public const int DocFormFabClearSelection = 2131755228;
			
			public const int DocFormFabDelete = 2131755229;
			
			public const int DocFormFabLoadAndUnload = 2131755230;
			
			public const int DocFormFabMerge = 2131755231;
			
			public const int DocFormFabSelectAll = 2131755232;
			
			public const int DocFormFabSortAndFilter = 2131755233;
			
			public const int DocFormFieldDetailDescriptionHint = 2131755234;
			
			public const int DocFormFieldDetailEditFieldDialogMessage = 2131755235;
			
			public const int DocFormFieldDetailEditFieldDialogTitle = 2131755236;
			
			public const int DocFormFieldDetailFieldAlreadyLoadedToastMessage = 2131755237;
			
			public const int DocFormFieldDetailFieldAlreadyUnloadedToastMessage = 2131755238;
			
			/// <summary>
			/// DocFormFieldDetailFieldLoadedToastMessage holds 2131755240, while LoadFailed,
			/// declared after it, holds 2131755239: after "FieldLoad", capital 'F' (70) sorts
			/// before 'e' (101). The same swap appears in two other pairs. RefLineLoaded is
			/// 2131755321 against RefLineLoadFailed at 2131755320. TaskRecordLoaded is 2131755351
			/// against TaskRecordLoadFailed at 2131755350.
			/// </summary>
			public const int DocFormFieldDetailFieldLoadedToastMessage = 2131755240;
			
			public const int DocFormFieldDetailFieldLoadFailedToastMessage = 2131755239;
			
			public const int DocFormFieldDetailFieldNameHint = 2131755241;
			
			public const int DocFormFieldDetailFieldUnloadedFieldMayNotEditToastMessage = 2131755242;
			
			public const int DocFormFieldDetailFieldUnloadedToastMessage = 2131755243;
			
			public const int DocFormFieldDetailLoadFieldDialogMessage = 2131755244;
			
			public const int DocFormFieldDetailLoadFieldDialogTitle = 2131755245;
			
			public const int DocFormFieldDetailUnloadFieldDialogMessage = 2131755246;
			
			public const int DocFormFieldDetailUnloadFieldDialogTitle = 2131755247;
			
			/// <summary>
			/// DocFormFieldRegisteredDateFormatBase (2131755248) closes the field run that began at
			/// DocFormFieldDetailDescriptionHint (2131755234), because "Registered" sorts after
			/// "Detail".
			/// </summary>
			public const int DocFormFieldRegisteredDateFormatBase = 2131755248;
			
			/// <summary>
			/// The DocFormGridPointsDetail* constants span 2131755249 to 2131755270 and mirror the
			/// RefLineDetail* names from 2131755307 onward. Matching names are not a fixed distance
			/// apart. CurrentGuidanceLineMayNotUnloadToastMessage is 2131755249 against 2131755307,
			/// which is 58 apart. The Untitled field names are 2131755270 and 2131755329, which is
			/// 59 apart.
			/// </summary>
			public const int DocFormGridPointsDetailCurrentGuidanceLineMayNotUnloadToastMessage = 2131755249;
			
			public const int DocFormGridPointsDetailDescriptionHint = 2131755250;
			
			public const int DocFormGridPointsDetailDirectionFormatBase = 2131755251;
			
			public const int DocFormGridPointsDetailFieldNameHint = 2131755252;
			
			public const int DocFormGridPointsDetailGridPointsAlreadyLoadedToastMessage = 2131755253;
			
			public const int DocFormGridPointsDetailGridPointsAlreadyUnloadedToastMessage = 2131755254;
			
			public const int DocFormGridPointsDetailGridPointsLoadedToastMessage = 2131755255;
			
			public const int DocFormGridPointsDetailGridPointsUnloadedToastMessage = 2131755256;
			
			public const int DocFormGridPointsDetailGridPointsUpdatedToastMessage = 2131755257;
			
			public const int DocFormGridPointsDetailGuidanceIntervalFormatBase = 2131755258;
			
			public const int DocFormGridPointsDetailGuidanceLineIsAlreadyAppliedToastMessage = 2131755259;
			
			public const int DocFormGridPointsDetailGuidanceLineLengthFormatBase = 2131755260;
			
			public const int DocFormGridPointsDetailLoadGridPointsDialogMessage = 2131755261;
			
			public const int DocFormGridPointsDetailLoadGridPointsDialogTitle = 2131755262;
			
			public const int DocFormGridPointsDetailNeedSubscriptionDescription = 2131755263;
			
			public const int DocFormGridPointsDetailNoFieldName = 2131755264;
			
			public const int DocFormGridPointsDetailSetGridPointsDialogMessage = 2131755265;
			
			public const int DocFormGridPointsDetailSetGridPointsDialogTitle = 2131755266;
			
			/// <summary>
			/// This constant is declared before the UnloadGridPoints dialog pair but numbered after
			/// it. After "Unload", 'e' (101) follows 'G' (71). So the dialog message and title take
			/// 2131755267 and 2131755268, and this one takes 2131755269.
			/// </summary>
			public const int DocFormGridPointsDetailUnloadedGridPointsShouleBeLoadedToastMessage = 2131755269;
			
			public const int DocFormGridPointsDetailUnloadGridPointsDialogMessage = 2131755267;
			
			public const int DocFormGridPointsDetailUnloadGridPointsDialogTitle = 2131755268;
			
			public const int DocFormGridPointsDetailUntitledFieldName = 2131755270;
			
			public const int DocFormGridPointsGuidanceSettingsFormatBase = 2131755271;
			
			public const int DocFormImportResultMessageFormatBase = 2131755272;
			
			/// <summary>
			/// DocFormMenuHeaderDefault (2131755273) precedes the DocFormMenuItem* run (2131755274
			/// to 2131755297), which is ordered by full item name. The AgriBusNow Off, On and
			/// Started variants follow the plain AgriBusNow entry at 2131755275 to 2131755277. The
			/// four SubItemsTitle entries group together at 2131755291 to 2131755294.
			/// </summary>
			public const int DocFormMenuHeaderDefault = 2131755273;
			
			public const int DocFormMenuItemAgriBusNow = 2131755274;
			
			public const int DocFormMenuItemAgriBusNowOff = 2131755275;
			
			public const int DocFormMenuItemAgriBusNowOn = 2131755276;
			
			public const int DocFormMenuItemAgriBusNowStarted = 2131755277;
			
			public const int DocFormMenuItemCancelSyncingWithAgbc = 2131755278;
			
			public const int DocFormMenuItemChangePassword = 2131755279;
			
			public const int DocFormMenuItemDeleteAccount = 2131755280;
			
			public const int DocFormMenuItemEditOnMap = 2131755281;
			
			public const int DocFormMenuItemGoToGuidance = 2131755282;
			
			public const int DocFormMenuItemHelp = 2131755283;
			
			public const int DocFormMenuItemImportFields = 2131755284;
			
			public const int DocFormMenuItemImportFileChooserTitle = 2131755285;
			
			public const int DocFormMenuItemImportIsoxmlFiles = 2131755286;
			
			public const int DocFormMenuItemMyAccount = 2131755287;
			
			public const int DocFormMenuItemOpenAgriBusWebInBrowser = 2131755288;
			
			public const int DocFormMenuItemSignOut = 2131755289;
			
			public const int DocFormMenuItemSignUpOrSignIn = 2131755290;
			
			public const int DocFormMenuItemSubItemsTitleAccount = 2131755291;
			
			public const int DocFormMenuItemSubItemsTitleEditOnMap = 2131755292;
			
			public const int DocFormMenuItemSubItemsTitleImport = 2131755293;
			
			public const int DocFormMenuItemSubItemsTitleSync = 2131755294;
			
			public const int DocFormMenuItemSyncSettings = 2131755295;
			
			public const int DocFormMenuItemSyncWithAgbc = 2131755296;
			
			public const int DocFormMenuItemWhatIsConnect = 2131755297;
			
			/// <summary>
			/// The five DocFormMergeTaskRecords* constants (2131755298 to 2131755302) precede the
			/// DocFormOrganize* constants (2131755303 to 2131755306). In the Organize group, each
			/// plain name is followed by its MessageFormatBase variant, as with
			/// DocFormOrganizeRefLines at 2131755303 and its variant at 2131755304.
			/// </summary>
			public const int DocFormMergeTaskRecordsCurrentTaskRecordCanNotBeMerged = 2131755298;
			
			public const int DocFormMergeTaskRecordsDialogMessage = 2131755299;
			
			public const int DocFormMergeTaskRecordsDialogTitle = 2131755300;
			
			public const int DocFormMergeTaskRecordsWorkOnlyBetween2TaskRecords = 2131755301;
			
			public const int DocFormMergeTaskRecordsWorkOnlyForTaskRecord = 2131755302;
			
			public const int DocFormOrganizeRefLines = 2131755303;
			
			public const int DocFormOrganizeRefLinesMessageFormatBase = 2131755304;
			
			public const int DocFormOrganizeTaskRecords = 2131755305;
			
			public const int DocFormOrganizeTaskRecordsMessageFormatBase = 2131755306;
			
			public const int DocFormRefLineDetailCurrentGuidanceLineMayNotUnloadToastMessage = 2131755307;
			
			public const int DocFormRefLineDetailDescriptionHint = 2131755308;
			
			public const int DocFormRefLineDetailDirectionFormatBase = 2131755309;
			
			public const int DocFormRefLineDetailFieldNameHint = 2131755310;
			
			public const int DocFormRefLineDetailGuidanceIntervalFormatBase = 2131755311;
			
			public const int DocFormRefLineDetailGuidanceLineIsAlreadyAppliedToastMessage = 2131755312;
			
			public const int DocFormRefLineDetailGuidanceLineLengthFormatBase = 2131755313;
			
			public const int DocFormRefLineDetailLoadRefLineDialogMessage = 2131755314;
			
			public const int DocFormRefLineDetailLoadRefLineDialogTitle = 2131755315;
			
			public const int DocFormRefLineDetailNeedSubscriptionDescription = 2131755316;
			
			public const int DocFormRefLineDetailNoFieldName = 2131755317;
			
			public const int DocFormRefLineDetailRefLineAlreadyLoadedToastMessage = 2131755318;
			
			public const int DocFormRefLineDetailRefLineAlreadyUnloadedToastMessage = 2131755319;
			
			public const int DocFormRefLineDetailRefLineLoadedToastMessage = 2131755321;
			
			public const int DocFormRefLineDetailRefLineLoadFailedToastMessage = 2131755320;
			
			public const int DocFormRefLineDetailRefLineUnloadedToastMessage = 2131755322;
			
			public const int DocFormRefLineDetailRefLineUpdatedToastMessage = 2131755323;
			
			public const int DocFormRefLineDetailSetRefLineDialogMessage = 2131755324;
			
			public const int DocFormRefLineDetailSetRefLineDialogTitle = 2131755325;
			
			/// <summary>
			/// This is the reference-line counterpart of the grid-points swap.
			/// UnloadedRefLineShouleBeLoadedToastMessage is 2131755328, above
			/// UnloadRefLineDialogMessage (2131755326) and UnloadRefLineDialogTitle (2131755327),
			/// which are declared after it.
			/// </summary>
			public const int DocFormRefLineDetailUnloadedRefLineShouleBeLoadedToastMessage = 2131755328;
			
			public const int DocFormRefLineDetailUnloadRefLineDialogMessage = 2131755326;
			
			public const int DocFormRefLineDetailUnloadRefLineDialogTitle = 2131755327;
			
			public const int DocFormRefLineDetailUntitledFieldName = 2131755329;
			
			public const int DocFormRefLineGuidanceSettingsFormatBase = 2131755330;
			
			public const int DocFormShouldSelectItemsByLongClickMessage = 2131755331;
			
			/// <summary>
			/// The four DocFormTabName* constants are consecutive, 2131755332 to 2131755335,
			/// ordered FieldList, GridPointsList, RefLineList, TaskRecordList by spelling.
			/// </summary>
			public const int DocFormTabNameFieldList = 2131755332;
			
			public const int DocFormTabNameGridPointsList = 2131755333;
			
			public const int DocFormTabNameRefLineList = 2131755334;
			
			public const int DocFormTabNameTaskRecordList = 2131755335;
			
			/// <summary>
			/// AreaInfoFormatBase (2131755336) and its WithNoField variant (2131755337) are
			/// adjacent because the shorter name is a prefix of the longer. DistanceInfoFormatBase
			/// (2131755342) precedes DocFormAttributeMinMAxFormatBase (2131755343) since 'i' sorts
			/// before 'o'.
			/// </summary>
			public const int DocFormTaskRecordDetailAreaInfoFormatBase = 2131755336;
			
			public const int DocFormTaskRecordDetailAreaInfoWithNoFieldFormatBase = 2131755337;
			
			public const int DocFormTaskRecordDetailAttributeAverageAndStdevFormatBase = 2131755338;
			
			public const int DocFormTaskRecordDetailAttributeNameFormatBase = 2131755339;
			
			public const int DocFormTaskRecordDetailCurrentTaskRecordMayNotUnloadToastMessage = 2131755340;
			
			public const int DocFormTaskRecordDetailDescriptionHint = 2131755341;
			
			public const int DocFormTaskRecordDetailDistanceInfoFormatBase = 2131755342;
			
			public const int DocFormTaskRecordDetailDocFormAttributeMinMAxFormatBase = 2131755343;
			
			public const int DocFormTaskRecordDetailFieldNameHint = 2131755344;
			
			public const int DocFormTaskRecordDetailLoadTaskRecordDialogMessage = 2131755345;
			
			public const int DocFormTaskRecordDetailLoadTaskRecordDialogTitle = 2131755346;
			
			public const int DocFormTaskRecordDetailNoFieldName = 2131755347;
			
			public const int DocFormTaskRecordDetailTaskRecordAlreadyLoadedToastMessage = 2131755348;
			
			public const int DocFormTaskRecordDetailTaskRecordAlreadyUnloadedToastMessage = 2131755349;
			
			public const int DocFormTaskRecordDetailTaskRecordLoadedToastMessage = 2131755351;
			
			public const int DocFormTaskRecordDetailTaskRecordLoadFailedToastMessage = 2131755350;
			
			public const int DocFormTaskRecordDetailTaskRecordUnloadedToastMessage = 2131755352;
			
			public const int DocFormTaskRecordDetailUnloadTaskRecordDialogMessage = 2131755353;
			
			public const int DocFormTaskRecordDetailUnloadTaskRecordDialogTitle = 2131755354;
			
			public const int DocFormTaskRecordDetailUntitledFieldName = 2131755355;
			
			/// <summary>
			/// DocFormTaskRecordDistancenFormatBase and the two DocFormTaskRecordWorkedArea*
			/// constants (2131755356 to 2131755358) lack the word Detail. They follow every
			/// DocFormTaskRecordDetail* value because "Di" and "W" both sort after "De".
			/// </summary>
			public const int DocFormTaskRecordDistancenFormatBase = 2131755356;
			
			public const int DocFormTaskRecordWorkedAreaInfoFormatBase = 2131755357;
			
			public const int DocFormTaskRecordWorkedAreaPercentageFormatBase = 2131755358;
			
			/// <summary>
			/// DocFormToolbarTitle (2131755359) and the DocFormUpdate* and DocFormUsing* constants
			/// end the DocForm range at 2131755362. That range began at 2131755220, so it spans 143
			/// numbers.
			/// </summary>
			public const int DocFormToolbarTitle = 2131755359;
			
			public const int DocFormUpdateNameAndDescriptionDialogMessage = 2131755360;
			
			public const int DocFormUpdateNameAndDescriptionDialogTitle = 2131755361;
			
			public const int DocFormUsingItemsCouldNotBeDeletedMessage = 2131755362;
			
			public const int EmailHint = 2131755363;
			
			/// <summary>
			/// The four EncourageAppRating* constants (2131755364 to 2131755367) precede
			/// EncourageDialog (2131755368) because "EncourageA" sorts before "EncourageD".
			/// </summary>
			public const int EncourageAppRatingBody = 2131755364;
			
			public const int EncourageAppRatingButton = 2131755365;
			
			public const int EncourageAppRatingNeutral = 2131755366;
			
			public const int EncourageAppRatingTitle = 2131755367;
			
			public const int EncourageDialog = 2131755368;
			
			/// <summary>
			/// error_icon_content_description (2131756166) and
			/// exposed_dropdown_menu_content_description (2131756167) continue the upper block
			/// straight after default_web_client_id (2131756165). The ExternalFileHandler*
			/// constants declared near them hold 2131755369 to 2131755378.
			/// </summary>
			public const int error_icon_content_description = 2131756166;
			
			public const int exposed_dropdown_menu_content_description = 2131756167;
			
			public const int ExternalFileHandlerCancelledMessage = 2131755369;
			
			public const int ExternalFileHandlerCompleteMessageFormatBase = 2131755370;
			
			public const int ExternalFileHandlerFileTypeNotSupportedErrorMessage = 2131755371;
			
			public const int ExternalFileHandlerFileTypeNotSupportedOnGoogleDriveErrorMessage = 2131755372;
			
			public const int ExternalFileHandlerLoadErrorMessage = 2131755373;
			
			public const int ExternalFileHandlerResultDialogTitle = 2131755374;
			
			public const int ExternalFileHandlerSelectAttributeForNameDialogTitle = 2131755375;
			
			public const int ExternalFileHandlerSelectAttributeForNameFieldNone = 2131755376;
			
			public const int ExternalFileHandlerShapeFileMissingFileErrorMessage = 2131755377;
			
			public const int ExternalFileHandlerStartMessageFormatBase = 2131755378;
			
			/// <summary>
			/// The fab_transformation_* and fallback_menu_item_* constants run from 2131756168 to
			/// 2131756172. "fab" precedes "fal" because 'b' sorts before 'l'.
			/// </summary>
			public const int fab_transformation_scrim_behavior = 2131756168;
			
			public const int fab_transformation_sheet_behavior = 2131756169;
			
			public const int fallback_menu_item_copy_link = 2131756170;
			
			public const int fallback_menu_item_open_in_browser = 2131756171;
			
			public const int fallback_menu_item_share_link = 2131756172;
			
			/// <summary>
			/// Field (2131755379) and the FieldRegistration* constants (2131755380 to 2131755383)
			/// are separate IDs. The bare name sorts first because it is a prefix of the others.
			/// </summary>
			public const int Field = 2131755379;
			
			public const int FieldRegistrationModeFinish = 2131755380;
			
			public const int FieldRegistrationModeOffsetHint = 2131755381;
			
			public const int FieldRegistrationModeStart = 2131755382;
			
			public const int FieldRegistrationRegisteredField = 2131755383;
			
			/// <summary>
			/// Finish (2131755384) precedes FinishGuidanceViewMessage and FinishGuidanceViewTitle
			/// (2131755385 and 2131755386) for the same prefix reason. The lowercase
			/// firebase_database_url, declared after them, is 2131756173 in the upper block.
			/// </summary>
			public const int Finish = 2131755384;
			
			public const int FinishGuidanceViewMessage = 2131755385;
			
			public const int FinishGuidanceViewTitle = 2131755386;
			
			public const int firebase_database_url = 2131756173;
			
			/// <summary>
			/// The FirstTimeBonus* constants take 2131755387 to 2131755390.
			/// FreeDownNoticeDueToLogOut, FreePlanDisplayName and FreeTrialText then follow at
			/// 2131755391 to 2131755393, in character order.
			/// </summary>
			public const int FirstTimeBonusDescription = 2131755387;
			
			public const int FirstTimeBonusDialog = 2131755388;
			
			public const int FirstTimeBonusDuration = 2131755389;
			
			public const int FirstTimeBonusTitle = 2131755390;
			
			public const int FreeDownNoticeDueToLogOut = 2131755391;
			
			public const int FreePlanDisplayName = 2131755392;
			
			public const int FreeTrialText = 2131755393;
			
			public const int GalaxyKeyboardNotice = 2131755394;
			
			/// <summary>
			/// gcm_defaultSenderId (2131756174) and global_digits_for_decimal (2131756175) lie in
			/// the upper block. The capitals inside gcm_defaultSenderId do not move it, since only
			/// the earliest differing character decides order and its first character is lowercase.
			/// </summary>
			public const int gcm_defaultSenderId = 2131756174;
			
			public const int global_digits_for_decimal = 2131756175;
			
			/// <summary>
			/// GnssNumOfSats_Name (2131755395) precedes the GnssStatsDetailDialog* run because 'N'
			/// sorts before 'S'. That run fills every number from 2131755396 to 2131755447, and
			/// GnssStatus_Name closes the group at 2131755448.
			/// </summary>
			public const int GnssNumOfSats_Name = 2131755395;
			
			public const int GnssStatsDetailDialogAccuracy = 2131755396;
			
			public const int GnssStatsDetailDialogAccuracyDop = 2131755397;
			
			public const int GnssStatsDetailDialogAccuracyEst = 2131755398;
			
			/// <summary>
			/// GnssStatsDetailDialogBluetooth and Bluetooth2 (2131755399, 2131755400) precede
			/// BluetoothConnected and BluetoothNotConnected (2131755401, 2131755402), because the
			/// digit '2' sorts before any capital letter. The Internal, Port and Usb groups follow
			/// the same pattern.
			/// </summary>
			public const int GnssStatsDetailDialogBluetooth = 2131755399;
			
			public const int GnssStatsDetailDialogBluetooth2 = 2131755400;
			
			public const int GnssStatsDetailDialogBluetoothConnected = 2131755401;
			
			public const int GnssStatsDetailDialogBluetoothNotConnected = 2131755402;
			
			public const int GnssStatsDetailDialogChangeDevice = 2131755403;
			
			public const int GnssStatsDetailDialogChangeSource = 2131755404;
			
			public const int GnssStatsDetailDialogCorrectionData = 2131755405;
			
			public const int GnssStatsDetailDialogCorrectionDataConnectionError = 2131755406;
			
			public const int GnssStatsDetailDialogCorrectionDataConnectionStarted = 2131755407;
			
			public const int GnssStatsDetailDialogCorrectionDataConnectionStopped = 2131755408;
			
			public const int GnssStatsDetailDialogCorrectionDataMissingMountPoint = 2131755409;
			
			public const int GnssStatsDetailDialogCorrectionDataReceivingData = 2131755410;
			
			public const int GnssStatsDetailDialogCorrectionDataUnauthorized = 2131755411;
			
			public const int GnssStatsDetailDialogCorrectionMountPoint = 2131755412;
			
			public const int GnssStatsDetailDialogInternal = 2131755413;
			
			public const int GnssStatsDetailDialogInternal2 = 2131755414;
			
			public const int GnssStatsDetailDialogInternalActive = 2131755415;
			
			public const int GnssStatsDetailDialogInternalNotActive = 2131755416;
			
			public const int GnssStatsDetailDialogInternetConnectivity = 2131755417;
			
			public const int GnssStatsDetailDialogInternetConnectivityG2 = 2131755418;
			
			public const int GnssStatsDetailDialogLatestDevice = 2131755419;
			
			public const int GnssStatsDetailDialogNeedBetterAcc = 2131755420;
			
			public const int GnssStatsDetailDialogNumOfSats = 2131755421;
			
			public const int GnssStatsDetailDialogPort = 2131755422;
			
			public const int GnssStatsDetailDialogPort2 = 2131755423;
			
			public const int GnssStatsDetailDialogPort2DataNotReceved = 2131755424;
			
			public const int GnssStatsDetailDialogPort2DataReceiving = 2131755425;
			
			public const int GnssStatsDetailDialogPortServerRunning = 2131755426;
			
			public const int GnssStatsDetailDialogPortServerStoped = 2131755427;
			
			public const int GnssStatsDetailDialogSignalStrength = 2131755428;
			
			/// <summary>
			/// GnssStatsDetailDialogSignalStrength takes 2131755428, with Good, VeryGood and Weak
			/// at 2131755429 to 2131755431 in alphabetical order. Ranking these by ID would place
			/// VeryGood between Good and Weak.
			/// </summary>
			public const int GnssStatsDetailDialogSignalStrengthGood = 2131755429;
			
			public const int GnssStatsDetailDialogSignalStrengthVeryGood = 2131755430;
			
			public const int GnssStatsDetailDialogSignalStrengthWeak = 2131755431;
			
			public const int GnssStatsDetailDialogSignalWeak = 2131755432;
			
			public const int GnssStatsDetailDialogSource = 2131755433;
			
			public const int GnssStatsDetailDialogStatus = 2131755434;
			
			/// <summary>
			/// The GnssStatsDetailDialogStatusDesc* constants run Dgnss, Fix, Float, NoGnss, NoPos,
			/// Single as 2131755435 to 2131755440. Their numbers follow spelling only.
			/// </summary>
			public const int GnssStatsDetailDialogStatusDescDgnss = 2131755435;
			
			public const int GnssStatsDetailDialogStatusDescFix = 2131755436;
			
			public const int GnssStatsDetailDialogStatusDescFloat = 2131755437;
			
			public const int GnssStatsDetailDialogStatusDescNoGnss = 2131755438;
			
			public const int GnssStatsDetailDialogStatusDescNoPos = 2131755439;
			
			public const int GnssStatsDetailDialogStatusDescSingle = 2131755440;
			
			public const int GnssStatsDetailDialogTitle = 2131755441;
			
			public const int GnssStatsDetailDialogUpdateDevice = 2131755442;
			
			public const int GnssStatsDetailDialogUsb = 2131755443;
			
			public const int GnssStatsDetailDialogUsb2 = 2131755444;
			
			public const int GnssStatsDetailDialogUsbClosed = 2131755445;
			
			public const int GnssStatsDetailDialogUsbNotConnected = 2131755446;
			
			public const int GnssStatsDetailDialogUsbOpened = 2131755447;
			
			public const int GnssStatus_Name = 2131755448;
			
			/// <summary>
			/// google_api_key, google_app_id, google_crash_reporting_api_key and
			/// google_storage_bucket take 2131756176 to 2131756179. Like every constant here, each
			/// holds only a resource number.
			/// </summary>
			public const int google_api_key = 2131756176;
			
			public const int google_app_id = 2131756177;
			
			public const int google_crash_reporting_api_key = 2131756178;
			
			public const int google_storage_bucket = 2131756179;
			
			/// <summary>
			/// GoToGooglePlayStoreButton (2131755449) follows GnssStatus_Name (2131755448) and
			/// precedes the GuidanceDialog* range, since "Go" sorts after "Gn" and before "Gu".
			/// </summary>
			public const int GoToGooglePlayStoreButton = 2131755449;
			
			/// <summary>
			/// Within the GuidanceDialog range, the Common* constants come first (2131755450 to
			/// 2131755460). Then come RefLine* (2131755461 to 2131755497) and TaskRecord*
			/// (2131755498 to 2131755512).
			/// </summary>
			public const int GuidanceDialogCommonMessageCannotGetCurrentLocation = 2131755450;
			
			public const int GuidanceDialogCommonMessageLoading = 2131755451;
			
			public const int GuidanceDialogCommonMessageNeedPurchase = 2131755452;
			
			public const int GuidanceDialogCommonSeeAgriBusWeb = 2131755453;
			
			public const int GuidanceDialogCommonSeeHowTo = 2131755454;
			
			public const int GuidanceDialogCommonSymbolColon = 2131755455;
			
			public const int GuidanceDialogCommonSymbolSlash = 2131755456;
			
			public const int GuidanceDialogCommonTitleSavedRefLines = 2131755457;
			
			public const int GuidanceDialogCommonTitleSavedTaskRecords = 2131755458;
			
			public const int GuidanceDialogCommonTitleSettingRefLine = 2131755459;
			
			public const int GuidanceDialogCommonTitleSettingTask = 2131755460;
			
			/// <summary>
			/// The GuidanceDialogRefLineApplyAutomatic* entries run Desc, InTheField, Latest, None,
			/// Title (2131755461 to 2131755465). GuidanceDialogRefLineApplyRefLine comes next at
			/// 2131755466 because "ApplyR" sorts after "ApplyA".
			/// </summary>
			public const int GuidanceDialogRefLineApplyAutomaticDesc = 2131755461;
			
			public const int GuidanceDialogRefLineApplyAutomaticInTheField = 2131755462;
			
			public const int GuidanceDialogRefLineApplyAutomaticLatest = 2131755463;
			
			public const int GuidanceDialogRefLineApplyAutomaticNone = 2131755464;
			
			public const int GuidanceDialogRefLineApplyAutomaticTitle = 2131755465;
			
			public const int GuidanceDialogRefLineApplyRefLine = 2131755466;
			
			public const int GuidanceDialogRefLineCurrentRefLine = 2131755467;
			
			public const int GuidanceDialogRefLineDetailApplied = 2131755468;
			
			public const int GuidanceDialogRefLineDetailCaption = 2131755469;
			
			public const int GuidanceDialogRefLineDetailDirection = 2131755470;
			
			public const int GuidanceDialogRefLineDetailGuidanceInterval = 2131755471;
			
			public const int GuidanceDialogRefLineDetailLength = 2131755472;
			
			public const int GuidanceDialogRefLineDetailName = 2131755473;
			
			public const int GuidanceDialogRefLineIsNotSet = 2131755474;
			
			/// <summary>
			/// The marker choices None, Stroke and Triangle (2131755476, 2131755477, 2131755479)
			/// are split by GuidanceDialogRefLineMarkerTitle at 2131755478, because "Ti" sorts
			/// between "St" and "Tr". A numeric range check from None to Triangle would include the
			/// title.
			/// </summary>
			public const int GuidanceDialogRefLineMarkerDesc = 2131755475;
			
			public const int GuidanceDialogRefLineMarkerNone = 2131755476;
			
			public const int GuidanceDialogRefLineMarkerStroke = 2131755477;
			
			public const int GuidanceDialogRefLineMarkerTitle = 2131755478;
			
			public const int GuidanceDialogRefLineMarkerTriangle = 2131755479;
			
			public const int GuidanceDialogRefLineMismatchGuidanceInterval = 2131755480;
			
			public const int GuidanceDialogRefLinePreview = 2131755481;
			
			public const int GuidanceDialogRefLineSelectedRefLine = 2131755482;
			
			public const int GuidanceDialogRefLineSettingApplyOptionDirectionAndGuidanceInterval = 2131755483;
			
			public const int GuidanceDialogRefLineSettingApplyOptionOnlyDirection = 2131755484;
			
			public const int GuidanceDialogRefLineSettingDesctiptionDirection = 2131755485;
			
			public const int GuidanceDialogRefLineSettingDesctiptionDirectionWgs84 = 2131755486;
			
			public const int GuidanceDialogRefLineSettingLatitudeDirection = 2131755487;
			
			public const int GuidanceDialogRefLineSettingLongitudeDirection = 2131755488;
			
			public const int GuidanceDialogRefLineSettingSpecifyLocationDirection = 2131755489;
			
			public const int GuidanceDialogRefLineSettingTitleApplyOption = 2131755490;
			
			public const int GuidanceDialogRefLineSettingTitleColor = 2131755491;
			
			public const int GuidanceDialogRefLineSettingTitleDirection = 2131755492;
			
			public const int GuidanceDialogRefLineSettingTitleType = 2131755493;
			
			public const int GuidanceDialogRefLineSettingTitleWgs84 = 2131755494;
			
			/// <summary>
			/// GuidanceDialogRefLineSettingTitleWgs84 (2131755494) precedes Wgs84Off (2131755495)
			/// and Wgs84On (2131755496). Off comes before On because 'f' sorts before 'n'.
			/// </summary>
			public const int GuidanceDialogRefLineSettingWgs84Off = 2131755495;
			
			public const int GuidanceDialogRefLineSettingWgs84On = 2131755496;
			
			public const int GuidanceDialogRefLineUnsetRefLine = 2131755497;
			
			public const int GuidanceDialogTaskRecordDetailArea = 2131755498;
			
			public const int GuidanceDialogTaskRecordDetailCaption = 2131755499;
			
			public const int GuidanceDialogTaskRecordDetailDistance = 2131755500;
			
			public const int GuidanceDialogTaskRecordDetailGnssSource = 2131755501;
			
			public const int GuidanceDialogTaskRecordDetailName = 2131755502;
			
			public const int GuidanceDialogTaskRecordDetailShowDetails = 2131755503;
			
			public const int GuidanceDialogTaskRecordDetailShowMap = 2131755504;
			
			public const int GuidanceDialogTaskRecordDetailStartTime = 2131755505;
			
			public const int GuidanceDialogTaskRecordDetailWorking = 2131755506;
			
			/// <summary>
			/// GuidanceInterval (2131755507) and its SymbolG variant (2131755508) pair up, as do
			/// WorkWidth and its SymbolW variant (2131755511, 2131755512). In each pair the longer
			/// name sits one above the prefix it extends.
			/// </summary>
			public const int GuidanceDialogTaskRecordSettingGuidanceInterval = 2131755507;
			
			public const int GuidanceDialogTaskRecordSettingGuidanceIntervalSymbolG = 2131755508;
			
			public const int GuidanceDialogTaskRecordSettingImplementAnnotaion = 2131755509;
			
			public const int GuidanceDialogTaskRecordSettingSelectImplement = 2131755510;
			
			public const int GuidanceDialogTaskRecordSettingWorkWidth = 2131755511;
			
			public const int GuidanceDialogTaskRecordSettingWorkWidthSymbolW = 2131755512;
			
			/// <summary>
			/// GuidanceError_Name (2131755513) and GuidanceHeadingError_Name (2131755514) come
			/// after every GuidanceDialog* value because 'E' and 'H' sort after 'D'.
			/// </summary>
			public const int GuidanceError_Name = 2131755513;
			
			public const int GuidanceHeadingError_Name = 2131755514;
			
			/// <summary>
			/// The four GuidanceLineColorStyle* constants take 2131755515 to 2131755518 in the
			/// order Black, BlackWhite, Red, RedBlue. Each two-word name sits right after its
			/// one-word prefix.
			/// </summary>
			public const int GuidanceLineColorStyleBlack = 2131755515;
			
			public const int GuidanceLineColorStyleBlackWhite = 2131755516;
			
			public const int GuidanceLineColorStyleRed = 2131755517;
			
			public const int GuidanceLineColorStyleRedBlue = 2131755518;
			
			/// <summary>
			/// Heading_Name (2131755519) precedes Height_Name (2131755520) because, after "He", 'a'
			/// sorts before 'i'.
			/// </summary>
			public const int Heading_Name = 2131755519;
			
			public const int Height_Name = 2131755520;
			
			/// <summary>
			/// The HelpDialogButton* constants span 2131755521 to 2131755537. PointA, PointAB and
			/// PointB take 2131755530 to 2131755532, so the AB entry lies between the two
			/// single-point ones. HelpDialogButtonTitle closes the run.
			/// </summary>
			public const int HelpDialogButtonAutoSteer = 2131755521;
			
			public const int HelpDialogButtonBlank = 2131755522;
			
			public const int HelpDialogButtonCompass = 2131755523;
			
			public const int HelpDialogButtonConnect = 2131755524;
			
			public const int HelpDialogButtonGnssStatus = 2131755525;
			
			public const int HelpDialogButtonGuidance = 2131755526;
			
			public const int HelpDialogButtonHelp = 2131755527;
			
			public const int HelpDialogButtonHome = 2131755528;
			
			public const int HelpDialogButtonInfoTray = 2131755529;
			
			public const int HelpDialogButtonPointA = 2131755530;
			
			public const int HelpDialogButtonPointAB = 2131755531;
			
			public const int HelpDialogButtonPointB = 2131755532;
			
			public const int HelpDialogButtonRefLine = 2131755533;
			
			public const int HelpDialogButtonSettings = 2131755534;
			
			public const int HelpDialogButtonSlideButton = 2131755535;
			
			public const int HelpDialogButtonTaskRecord = 2131755536;
			
			public const int HelpDialogButtonTitle = 2131755537;
			
			/// <summary>
			/// The HelpDialogRefLine* constants (2131755538 to 2131755542) follow the button run.
			/// They share no numbering pattern with the other RefLine-named constants.
			/// </summary>
			public const int HelpDialogRefLineReset = 2131755538;
			
			public const int HelpDialogRefLineRestore = 2131755539;
			
			public const int HelpDialogRefLineShiftLeft = 2131755540;
			
			public const int HelpDialogRefLineShiftRight = 2131755541;
			
			public const int HelpDialogRefLineTitle = 2131755542;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131756180;
			
			/// <summary>
			/// The HomeFragment* constants fill 2131755543 to 2131755566. DoDownload and
			/// DoDownloadOnly (2131755546, 2131755547) and DoUpload and DoUploadOnly (2131755549,
			/// 2131755550) surround DoSync (2131755548).
			/// </summary>
			public const int HomeFragmentCheckData = 2131755543;
			
			public const int HomeFragmentCountingState = 2131755544;
			
			public const int HomeFragmentDemoBtn = 2131755545;
			
			public const int HomeFragmentDoDownload = 2131755546;
			
			public const int HomeFragmentDoDownloadOnly = 2131755547;
			
			public const int HomeFragmentDoSync = 2131755548;
			
			public const int HomeFragmentDoUpload = 2131755549;
			
			public const int HomeFragmentDoUploadOnly = 2131755550;
			
			public const int HomeFragmentFyiField = 2131755551;
			
			public const int HomeFragmentFyiRefLine = 2131755552;
			
			public const int HomeFragmentFyiTaskRecord = 2131755553;
			
			public const int HomeFragmentHasNotBeenDownloaded = 2131755554;
			
			public const int HomeFragmentHasNotBeenSync = 2131755555;
			
			public const int HomeFragmentHasNotBeenUploaded = 2131755556;
			
			public const int HomeFragmentHideBtn = 2131755557;
			
			public const int HomeFragmentHideCard = 2131755558;
			
			public const int HomeFragmentHowToUseAgriBusNavi = 2131755559;
			
			public const int HomeFragmentLineCard = 2131755560;
			
			public const int HomeFragmentOfflineMode = 2131755561;
			
			public const int HomeFragmentStartNavigation = 2131755562;
			
			public const int HomeFragmentStartUpText = 2131755563;
			
			public const int HomeFragmentTutorial = 2131755564;
			
			public const int HomeFragmentWorkReportCard = 2131755565;
			
			public const int HomeFragmentYouTubeHelp = 2131755566;
			
			/// <summary>
			/// The seven HxgnEncoder*_Name constants take 2131755567 to 2131755573.
			/// HxgnEstimatedWheelPosition_Name follows at 2131755574 because "HxgnEs" sorts after
			/// "HxgnEn".
			/// </summary>
			public const int HxgnEncoderCenterPosition_Name = 2131755567;
			
			public const int HxgnEncoderCommandPosition_Name = 2131755568;
			
			public const int HxgnEncoderDriftEstimated_Name = 2131755569;
			
			public const int HxgnEncoderPositionLimit_Name = 2131755570;
			
			public const int HxgnEncoderPositionMax_Name = 2131755571;
			
			public const int HxgnEncoderPositionMin_Name = 2131755572;
			
			public const int HxgnEncoderRawPosition_Name = 2131755573;
			
			public const int HxgnEstimatedWheelPosition_Name = 2131755574;
			
			public const int icon_content_description = 2131756181;
			
			/// <summary>
			/// The ImplementSettingDialog* constants take 2131755575 to 2131755577. Index_Name
			/// (2131755578) and InvalidMessage (2131755579) follow, since "Im" sorts before "In"
			/// and "Ind" before "Inv".
			/// </summary>
			public const int ImplementSettingDialogNumOfSections = 2131755575;
			
			public const int ImplementSettingDialogSectionWidthListFormatBase = 2131755576;
			
			public const int ImplementSettingDialogUseSectionGuidance = 2131755577;
			
			public const int Index_Name = 2131755578;
			
			public const int InvalidMessage = 2131755579;
			
			/// <summary>
			/// IsGooglePlayServicesInstalled1 and IsGooglePlayServicesInstalled2 (2131755580,
			/// 2131755581) are separate IDs from the lowercase common_google_play_services_*
			/// constants in the upper block.
			/// </summary>
			public const int IsGooglePlayServicesInstalled1 = 2131755580;
			
			public const int IsGooglePlayServicesInstalled2 = 2131755581;
			
			/// <summary>
			/// item_view_role_description is 2131756182, directly after icon_content_description
			/// (2131756181). KeyaSteerEncoderRawCountCurrentOverLimit and LanguageName, declared
			/// right after it, are 2131755582 and 2131755583.
			/// </summary>
			public const int item_view_role_description = 2131756182;
			
			public const int KeyaSteerEncoderRawCountCurrentOverLimit = 2131755582;
			
			public const int LanguageName = 2131755583;
			
			/// <summary>
			/// The MapEditFragment* constants take 2131755584 to 2131755596. Then come
			/// MapEditLayout* (2131755597 to 2131755599) and MapEditNoticeNetworkIsNeededTitle,
			/// which ends the group at 2131755600.
			/// </summary>
			public const int MapEditFragmentCancelDialogMessage = 2131755584;
			
			public const int MapEditFragmentCommitDialogMessage = 2131755585;
			
			public const int MapEditFragmentDefaultItemName = 2131755586;
			
			public const int MapEditFragmentDeleteDialogMessage = 2131755587;
			
			public const int MapEditFragmentIntroduceWebUi = 2131755588;
			
			/// <summary>
			/// The PinEdit entries Apply, Back, Delete and Title run from 2131755589 to 2131755592
			/// in alphabetical order, with Title last.
			/// </summary>
			public const int MapEditFragmentPinEditApply = 2131755589;
			
			public const int MapEditFragmentPinEditBack = 2131755590;
			
			public const int MapEditFragmentPinEditDelete = 2131755591;
			
			public const int MapEditFragmentPinEditTitle = 2131755592;
			
			public const int MapEditFragmentToastAddPoint = 2131755593;
			
			public const int MapEditFragmentToastGPSDisabled = 2131755594;
			
			public const int MapEditFragmentUnloadedToastMessage = 2131755595;
			
			public const int MapEditFragmentValidateMessagePoints = 2131755596;
			
			public const int MapEditLayoutEditPanelDelete = 2131755597;
			
			public const int MapEditLayoutEditPanelFieldName = 2131755598;
			
			public const int MapEditLayoutFieldList = 2131755599;
			
			public const int MapEditNoticeNetworkIsNeededTitle = 2131755600;
			
			/// <summary>
			/// The twenty material_* constants run without a break from 2131756183
			/// (material_clock_display_divider) to 2131756202
			/// (material_timepicker_text_input_mode_description).
			/// </summary>
			public const int material_clock_display_divider = 2131756183;
			
			public const int material_clock_toggle_content_description = 2131756184;
			
			public const int material_hour_selection = 2131756185;
			
			public const int material_hour_suffix = 2131756186;
			
			public const int material_minute_selection = 2131756187;
			
			public const int material_minute_suffix = 2131756188;
			
			/// <summary>
			/// The five material_motion_easing_* constants, accelerated to standard, take
			/// 2131756189 to 2131756193.
			/// </summary>
			public const int material_motion_easing_accelerated = 2131756189;
			
			public const int material_motion_easing_decelerated = 2131756190;
			
			public const int material_motion_easing_emphasized = 2131756191;
			
			public const int material_motion_easing_linear = 2131756192;
			
			public const int material_motion_easing_standard = 2131756193;
			
			public const int material_slider_range_end = 2131756194;
			
			public const int material_slider_range_start = 2131756195;
			
			public const int material_timepicker_am = 2131756196;
			
			public const int material_timepicker_clock_mode_description = 2131756197;
			
			public const int material_timepicker_hour = 2131756198;
			
			public const int material_timepicker_minute = 2131756199;
			
			public const int material_timepicker_pm = 2131756200;
			
			public const int material_timepicker_select_time = 2131756201;
			
			public const int material_timepicker_text_input_mode_description = 2131756202;
			
			/// <summary>
			/// MigrationToFirestoreMessage (2131755601) and ModemStatusSignalCautionMessage
			/// (2131755602) are declared among lowercase names but belong to the lower block. The
			/// mtrl_* values declared after them start at 2131756203.
			/// </summary>
			public const int MigrationToFirestoreMessage = 2131755601;
			
			public const int ModemStatusSignalCautionMessage = 2131755602;
			
			/// <summary>
			/// The mtrl_* constants fill 2131756203 to 2131756237, thirty-five values. The
			/// mtrl_picker_* ones alone span 2131756207 to 2131756237.
			/// </summary>
			public const int mtrl_badge_numberless_content_description = 2131756203;
			
			public const int mtrl_chip_close_icon_content_description = 2131756204;
			
			public const int mtrl_exceed_max_badge_number_content_description = 2131756205;
			
			public const int mtrl_exceed_max_badge_number_suffix = 2131756206;
			
			public const int mtrl_picker_a11y_next_month = 2131756207;
			
			public const int mtrl_picker_a11y_prev_month = 2131756208;
			
			public const int mtrl_picker_announce_current_selection = 2131756209;
			
			public const int mtrl_picker_cancel = 2131756210;
			
			public const int mtrl_picker_confirm = 2131756211;
			
			public const int mtrl_picker_date_header_selected = 2131756212;
			
			public const int mtrl_picker_date_header_title = 2131756213;
			
			public const int mtrl_picker_date_header_unselected = 2131756214;
			
			public const int mtrl_picker_day_of_week_column_header = 2131756215;
			
			/// <summary>
			/// mtrl_picker_invalid_format (2131756216) is followed by its _example and _use
			/// variants (2131756217, 2131756218), then mtrl_picker_invalid_range (2131756219). The
			/// base name is a prefix of both variants.
			/// </summary>
			public const int mtrl_picker_invalid_format = 2131756216;
			
			public const int mtrl_picker_invalid_format_example = 2131756217;
			
			public const int mtrl_picker_invalid_format_use = 2131756218;
			
			public const int mtrl_picker_invalid_range = 2131756219;
			
			public const int mtrl_picker_navigate_to_year_description = 2131756220;
			
			public const int mtrl_picker_out_of_range = 2131756221;
			
			public const int mtrl_picker_range_header_only_end_selected = 2131756222;
			
			public const int mtrl_picker_range_header_only_start_selected = 2131756223;
			
			public const int mtrl_picker_range_header_selected = 2131756224;
			
			public const int mtrl_picker_range_header_title = 2131756225;
			
			public const int mtrl_picker_range_header_unselected = 2131756226;
			
			public const int mtrl_picker_save = 2131756227;
			
			public const int mtrl_picker_text_input_date_hint = 2131756228;
			
			public const int mtrl_picker_text_input_date_range_end_hint = 2131756229;
			
			public const int mtrl_picker_text_input_date_range_start_hint = 2131756230;
			
			public const int mtrl_picker_text_input_day_abbr = 2131756231;
			
			public const int mtrl_picker_text_input_month_abbr = 2131756232;
			
			public const int mtrl_picker_text_input_year_abbr = 2131756233;
			
			public const int mtrl_picker_toggle_to_calendar_input_mode = 2131756234;
			
			public const int mtrl_picker_toggle_to_day_selection = 2131756235;
			
			public const int mtrl_picker_toggle_to_text_input_mode = 2131756236;
			
			public const int mtrl_picker_toggle_to_year_selection = 2131756237;
			
			/// <summary>
			/// NewPasswordHint (2131755603), Next (2131755604) and NickNameHint (2131755605) are
			/// ordered by their early characters: "New" before "Nex" before "Nic".
			/// </summary>
			public const int NewPasswordHint = 2131755603;
			
			public const int Next = 2131755604;
			
			public const int NickNameHint = 2131755605;
			
			public const int NoGPSDialogMessage = 2131755606;
			
			/// <summary>
			/// none_found (2131756238) and none_paired (2131756239) directly follow
			/// mtrl_picker_toggle_to_year_selection (2131756237). NoGPSDialogMessage and the
			/// Notification* names declared between them sit in the lower block.
			/// </summary>
			public const int none_found = 2131756238;
			
			public const int none_paired = 2131756239;
			
			public const int NotificationChannelDescription = 2131755607;
			
			public const int NotificationChannelName = 2131755608;
			
			/// <summary>
			/// The eight NtripClientMessage* constants run from 2131755609 (ConnectionError) to
			/// 2131755616 (Unauthorized). SnackbarSetting falls between ReceivingData and
			/// Unauthorized by spelling.
			/// </summary>
			public const int NtripClientMessageConnectionError = 2131755609;
			
			public const int NtripClientMessageConnectionStarted = 2131755610;
			
			public const int NtripClientMessageConnectionStopped = 2131755611;
			
			public const int NtripClientMessageConnectionTimeout = 2131755612;
			
			public const int NtripClientMessageMissingMountPoint = 2131755613;
			
			public const int NtripClientMessageReceivingData = 2131755614;
			
			public const int NtripClientMessageSnackbarSetting = 2131755615;
			
			public const int NtripClientMessageUnauthorized = 2131755616;
			
			/// <summary>
			/// OldPriceDesctiptionDetail and OldPriceDesctiptionTitle (2131755617, 2131755618)
			/// follow the same Detail-then-Title order as PriceDesctiptionDetail and
			/// PriceDesctiptionTitle at 2131755631 and 2131755632.
			/// </summary>
			public const int OldPriceDesctiptionDetail = 2131755617;
			
			public const int OldPriceDesctiptionTitle = 2131755618;
			
			public const int OpenInBrowser = 2131755619;
			
			/// <summary>
			/// The seven OperationType* constants run from 2131755620 to 2131755626 in alphabetical
			/// order, CropProtection to Tilling. So OperationTypeOther (2131755623) sits in the
			/// middle rather than at the end.
			/// </summary>
			public const int OperationTypeCropProtection = 2131755620;
			
			public const int OperationTypeFertilizing = 2131755621;
			
			public const int OperationTypeHarvesting = 2131755622;
			
			public const int OperationTypeOther = 2131755623;
			
			public const int OperationTypePlanting = 2131755624;
			
			public const int OperationTypeSowing = 2131755625;
			
			public const int OperationTypeTilling = 2131755626;
			
			public const int OverFlowMenu = 2131755627;
			
			public const int Password = 2131755628;
			
			/// <summary>
			/// password_toggle_content_description (2131756240) is followed by the four
			/// path_password_* constants at 2131756241 to 2131756244, since "pas" sorts before
			/// "pat".
			/// </summary>
			public const int password_toggle_content_description = 2131756240;
			
			public const int path_password_eye = 2131756241;
			
			public const int path_password_eye_mask_strike_through = 2131756242;
			
			public const int path_password_eye_mask_visible = 2131756243;
			
			public const int path_password_strike_through = 2131756244;
			
			/// <summary>
			/// PriceDescriptionMonth and PriceDescriptionYear (2131755629, 2131755630) precede
			/// PriceDesctiptionDetail (2131755631). At the tenth character, 'r' (114) sorts before
			/// 't' (116).
			/// </summary>
			public const int PriceDescriptionMonth = 2131755629;
			
			public const int PriceDescriptionYear = 2131755630;
			
			public const int PriceDesctiptionDetail = 2131755631;
			
			public const int PriceDesctiptionTitle = 2131755632;
			
			public const int PrivacyPolicy = 2131755633;
			
			/// <summary>
			/// project_id (2131756245) comes after the path_password_* values and before scanning
			/// (2131756246).
			/// </summary>
			public const int project_id = 2131756245;
			
			public const int QuitStandardPlanDescription = 2131755634;
			
			public const int RagistToConnectButton = 2131755635;
			
			public const int ReceivingSystemMailNotes = 2131755636;
			
			/// <summary>
			/// RefLine (2131755637) precedes RefreshTokenExpired (2131755638). After "Ref", capital
			/// 'L' (76) sorts before 'r' (114).
			/// </summary>
			public const int RefLine = 2131755637;
			
			public const int RefreshTokenExpired = 2131755638;
			
			public const int RegisterButton = 2131755639;
			
			public const int RegisterWithGoogleButton = 2131755640;
			
			public const int RemoveAccountButton = 2131755641;
			
			public const int RemoveAccountDescription = 2131755642;
			
			public const int RemoveAccountDescriptionCausion = 2131755643;
			
			public const int RemoveAccountTitle = 2131755644;
			
			public const int Reset = 2131755645;
			
			public const int ResetPasswordButton = 2131755646;
			
			public const int ResetPasswordDescription = 2131755647;
			
			public const int ResetPasswordTitle = 2131755648;
			
			/// <summary>
			/// ResetWorkedAreaDescription and ResetWorkedAreaMessage (2131755649, 2131755650) come
			/// before ResetWorkedArea_Area and ResetWorkedArea_Distance (2131755651, 2131755652).
			/// After "ResetWorkedArea", capital letters sort before '_' (95).
			/// </summary>
			public const int ResetWorkedAreaDescription = 2131755649;
			
			public const int ResetWorkedAreaMessage = 2131755650;
			
			public const int ResetWorkedArea_Area = 2131755651;
			
			public const int ResetWorkedArea_Distance = 2131755652;
			
			/// <summary>
			/// Return (2131755653) and ReturnButton (2131755654) are adjacent, with the bare name
			/// first. RtkModeBaseDeviceConnected then takes 2131755655 because 't' sorts after 'e'.
			/// </summary>
			public const int Return = 2131755653;
			
			public const int ReturnButton = 2131755654;
			
			public const int RtkModeBaseDeviceConnected = 2131755655;
			
			/// <summary>
			/// scanning and search_menu_title (2131756246, 2131756247) are declared between
			/// capitalized names but numbered near the top of the upper block.
			/// </summary>
			public const int scanning = 2131756246;
			
			public const int search_menu_title = 2131756247;
			
			/// <summary>
			/// SectingWorkWidthSumSecions (2131755656) precedes SeeThePriceInGooglePlay
			/// (2131755657) because 'c' sorts before 'e'.
			/// </summary>
			public const int SectingWorkWidthSumSecions = 2131755656;
			
			public const int SeeThePriceInGooglePlay = 2131755657;
			
			public const int SelectEmail = 2131755658;
			
			/// <summary>
			/// The SelectPlan* constants (2131755659 to 2131755665) put the dialog names before the
			/// subscribe names. SelectPlanDialogYearPlan and YearPlanGreatValue (2131755662,
			/// 2131755663) follow YearMonth (2131755661) because 'M' sorts before 'P'.
			/// </summary>
			public const int SelectPlanDialogRecommend = 2131755659;
			
			public const int SelectPlanDialogTitle = 2131755660;
			
			public const int SelectPlanDialogYearMonth = 2131755661;
			
			public const int SelectPlanDialogYearPlan = 2131755662;
			
			public const int SelectPlanDialogYearPlanGreatValue = 2131755663;
			
			public const int SelectPlanSubscribeMonth = 2131755664;
			
			public const int SelectPlanSubscribeYear = 2131755665;
			
			public const int SendMeNews = 2131755666;
			
			public const int ServiceName = 2131755667;
			
			/// <summary>
			/// The SettingActivity* constants (2131755668 to 2131755676) open the Setting range,
			/// which runs to SettingWorkWidthGuidanceIntervalMessage at 2131755948.
			/// </summary>
			public const int SettingActivityAllowFullScreen = 2131755668;
			
			public const int SettingActivityFactoryReset = 2131755669;
			
			public const int SettingActivityFactoryResetDialog = 2131755670;
			
			public const int SettingActivityResetHomeVisibility = 2131755671;
			
			public const int SettingActivityResetHomeVisibilityDialog = 2131755672;
			
			public const int SettingActivitySettingLoading = 2131755673;
			
			public const int SettingActivityToolbar = 2131755674;
			
			public const int SettingActivityUnit = 2131755675;
			
			public const int SettingActivityWriteReview = 2131755676;
			
			/// <summary>
			/// The SettingAgriBusGyroCalibration* constants span 2131755677 to 2131755684. Pitch,
			/// Roll and Yaw take the last three, in alphabetical order.
			/// </summary>
			public const int SettingAgriBusGyroCalibrationCautionMessage1 = 2131755677;
			
			public const int SettingAgriBusGyroCalibrationCautionMessage2 = 2131755678;
			
			public const int SettingAgriBusGyroCalibrationDeviceIsNotConnectedMessage = 2131755679;
			
			public const int SettingAgriBusGyroCalibrationMeasure = 2131755680;
			
			public const int SettingAgriBusGyroCalibrationMessage = 2131755681;
			
			public const int SettingAgriBusGyroCalibrationPitch = 2131755682;
			
			public const int SettingAgriBusGyroCalibrationRoll = 2131755683;
			
			public const int SettingAgriBusGyroCalibrationYaw = 2131755684;
			
			public const int SettingAgriBusMountingDeviceFaceForwardMessage = 2131755685;
			
			public const int SettingAgriBusMountingDeviceFaceMessage = 2131755686;
			
			public const int SettingAgriBusMountingDeviceFaceUpwardMessage = 2131755687;
			
			public const int SettingAgriBusMountingDeviceIsNotConnectedMessage = 2131755688;
			
			public const int SettingAgriBusMountingDirection = 2131755689;
			
			/// <summary>
			/// The generic mounting faces Back, Ceiling, Floor, Front, Left and Right take
			/// 2131755690 to 2131755696. SettingAgriBusMountingFaceMessage is wedged between Left
			/// and Right at 2131755695.
			/// </summary>
			public const int SettingAgriBusMountingFaceBack = 2131755690;
			
			public const int SettingAgriBusMountingFaceCeiling = 2131755691;
			
			public const int SettingAgriBusMountingFaceFloor = 2131755692;
			
			public const int SettingAgriBusMountingFaceFront = 2131755693;
			
			public const int SettingAgriBusMountingFaceLeft = 2131755694;
			
			public const int SettingAgriBusMountingFaceMessage = 2131755695;
			
			public const int SettingAgriBusMountingFaceRight = 2131755696;
			
			/// <summary>
			/// The device-specific faces repeat Back, Front, Left, Right for G2 (2131755697 to
			/// 2131755700), GMini (2131755701 to 2131755704) and GPlus (2131755705 to 2131755708).
			/// The same face is four apart between consecutive devices, for example G2 Left at
			/// 2131755699 and GMini Left at 2131755703, but only while each device keeps exactly
			/// four faces.
			/// </summary>
			public const int SettingAgriBusMountingG2DeviceFaceBack = 2131755697;
			
			public const int SettingAgriBusMountingG2DeviceFaceFront = 2131755698;
			
			public const int SettingAgriBusMountingG2DeviceFaceLeft = 2131755699;
			
			public const int SettingAgriBusMountingG2DeviceFaceRight = 2131755700;
			
			public const int SettingAgriBusMountingGMiniDeviceFaceBack = 2131755701;
			
			public const int SettingAgriBusMountingGMiniDeviceFaceFront = 2131755702;
			
			public const int SettingAgriBusMountingGMiniDeviceFaceLeft = 2131755703;
			
			public const int SettingAgriBusMountingGMiniDeviceFaceRight = 2131755704;
			
			public const int SettingAgriBusMountingGPlusDeviceFaceBack = 2131755705;
			
			public const int SettingAgriBusMountingGPlusDeviceFaceFront = 2131755706;
			
			public const int SettingAgriBusMountingGPlusDeviceFaceLeft = 2131755707;
			
			public const int SettingAgriBusMountingGPlusDeviceFaceRight = 2131755708;
			
			public const int SettingAgriBusMountingMessage = 2131755709;
			
			public const int SettingAgriBusMountingPitch = 2131755710;
			
			public const int SettingAgriBusMountingRoll = 2131755711;
			
			public const int SettingAgriBusMountingRollPitchMeasure = 2131755712;
			
			public const int SettingAgriBusNowMessage = 2131755713;
			
			public const int SettingAgriBusNowStarted = 2131755714;
			
			public const int SettingAgriBusNowSwitch = 2131755715;
			
			/// <summary>
			/// In the SettingAntennaPosition* group (2131755716 to 2131755722), the suffixes G, X,
			/// Y and Z are not together. G falls at 2131755717, between CautionMessage and
			/// HeadingOffset, while X, Y and Z take 2131755720 to 2131755722.
			/// </summary>
			public const int SettingAntennaPositionCautionMessage = 2131755716;
			
			public const int SettingAntennaPositionG = 2131755717;
			
			public const int SettingAntennaPositionHeadingOffset = 2131755718;
			
			public const int SettingAntennaPositionMessage = 2131755719;
			
			public const int SettingAntennaPositionX = 2131755720;
			
			public const int SettingAntennaPositionY = 2131755721;
			
			public const int SettingAntennaPositionZ = 2131755722;
			
			public const int SettingAutoDriveInvalidMessage = 2131755723;
			
			public const int SettingAutoDriveMessage = 2131755724;
			
			public const int SettingAutoSteerCenterAutoAdjustment = 2131755725;
			
			public const int SettingAutoSteerCenterAutoSetAtStarted = 2131755726;
			
			public const int SettingAutoSteerCenterCalCompleted = 2131755727;
			
			public const int SettingAutoSteerCenterCalMessage = 2131755728;
			
			public const int SettingAutoSteerCenterCalTitle = 2131755729;
			
			public const int SettingAutoSteerCenterOffset = 2131755730;
			
			/// <summary>
			/// SettingAutoSteerControlType (2131755731) precedes its two choices, GyroFeedback
			/// (2131755732) and SteerAngleBase (2131755733), because it is a prefix of both.
			/// </summary>
			public const int SettingAutoSteerControlType = 2131755731;
			
			public const int SettingAutoSteerControlTypeGyroFeedback = 2131755732;
			
			public const int SettingAutoSteerControlTypeSteerAngleBase = 2131755733;
			
			public const int SettingAutoSteerDeadZone = 2131755734;
			
			public const int SettingAutoSteerForecastingTime = 2131755735;
			
			/// <summary>
			/// SettingAutoSteerHxgnMotorGain (2131755736) is followed by High, Low and Normal at
			/// 2131755737 to 2131755739. Because the order is alphabetical, comparing these IDs
			/// does not rank the levels.
			/// </summary>
			public const int SettingAutoSteerHxgnMotorGain = 2131755736;
			
			public const int SettingAutoSteerHxgnMotorGainHigh = 2131755737;
			
			public const int SettingAutoSteerHxgnMotorGainLow = 2131755738;
			
			public const int SettingAutoSteerHxgnMotorGainNormal = 2131755739;
			
			/// <summary>
			/// The Large, Medium and Small entries (2131755740, 2131755743, 2131755761) are far
			/// apart because other SettingAutoSteer* names sort between them.
			/// SettingAutoSteerRicePlanter sits at 2131755757, between Medium and Small.
			/// </summary>
			public const int SettingAutoSteerLargeTractor = 2131755740;
			
			public const int SettingAutoSteerMaxSteeringAngleAutoAdjustment = 2131755741;
			
			public const int SettingAutoSteerMaxSteeringAngleOnWorking = 2131755742;
			
			public const int SettingAutoSteerMediumTractor = 2131755743;
			
			public const int SettingAutoSteerMessage = 2131755744;
			
			public const int SettingAutoSteerOption = 2131755745;
			
			public const int SettingAutoSteerOverrideThreshold = 2131755746;
			
			/// <summary>
			/// SettingAutoSteerParamDGain, IGain, IGainHigh, PGain and PGainHigh take 2131755747 to
			/// 2131755751, with each High variant right after its base name.
			/// </summary>
			public const int SettingAutoSteerParamDGain = 2131755747;
			
			public const int SettingAutoSteerParamIGain = 2131755748;
			
			public const int SettingAutoSteerParamIGainHigh = 2131755749;
			
			public const int SettingAutoSteerParamPGain = 2131755750;
			
			public const int SettingAutoSteerParamPGainHigh = 2131755751;
			
			public const int SettingAutoSteerRefPointType = 2131755752;
			
			public const int SettingAutoSteerRefPointTypeImplement = 2131755753;
			
			public const int SettingAutoSteerRefPointTypeTractor = 2131755754;
			
			public const int SettingAutoSteerResetInternalParams = 2131755755;
			
			public const int SettingAutoSteerResetInternalParamsMessage = 2131755756;
			
			public const int SettingAutoSteerRicePlanter = 2131755757;
			
			public const int SettingAutoSteerSetDefaultValue = 2131755758;
			
			public const int SettingAutoSteerSetDefaultValueMessage = 2131755759;
			
			public const int SettingAutoSteerSightPointOffset = 2131755760;
			
			public const int SettingAutoSteerSmallTractor = 2131755761;
			
			/// <summary>
			/// SettingAutoSteerType (2131755762) precedes seven choices, from Hexagon (2131755763)
			/// to None (2131755769). KeyaRevA and KeyaRevB are adjacent at 2131755766 and
			/// 2131755767, and None comes last only by spelling.
			/// </summary>
			public const int SettingAutoSteerType = 2131755762;
			
			public const int SettingAutoSteerTypeHexagon = 2131755763;
			
			public const int SettingAutoSteerTypeHexagonGyroBased = 2131755764;
			
			public const int SettingAutoSteerTypeIsoDanfoss = 2131755765;
			
			public const int SettingAutoSteerTypeKeyaRevA = 2131755766;
			
			public const int SettingAutoSteerTypeKeyaRevB = 2131755767;
			
			public const int SettingAutoSteerTypeMam = 2131755768;
			
			public const int SettingAutoSteerTypeNone = 2131755769;
			
			public const int SettingAutoSteerVariableRateParams = 2131755770;
			
			public const int SettingAutoSteerWheelBase = 2131755771;
			
			public const int SettingBluetoothDeviceMessage = 2131755772;
			
			public const int SettingBluetoothDeviceNoDevicesMessage = 2131755773;
			
			public const int SettingBluetoothDeviceScanButton = 2131755774;
			
			public const int SettingBluetoothDeviceScanning = 2131755775;
			
			/// <summary>
			/// The SettingConfiguration* constants fill 2131755776 to 2131755801. The Duplicate
			/// dialog (2131755777 to 2131755782), Menu (2131755784 to 2131755788), Remove dialog
			/// (2131755793 to 2131755795) and Rename dialog (2131755796 to 2131755800) each form a
			/// consecutive run.
			/// </summary>
			public const int SettingConfigurationCannotSelectConfiguration = 2131755776;
			
			public const int SettingConfigurationDuplicateDialogCaptionHint = 2131755777;
			
			public const int SettingConfigurationDuplicateDialogCreationDateAndTime = 2131755778;
			
			public const int SettingConfigurationDuplicateDialogDuplicateButton = 2131755779;
			
			public const int SettingConfigurationDuplicateDialogMessage = 2131755780;
			
			public const int SettingConfigurationDuplicateDialogNameHint = 2131755781;
			
			public const int SettingConfigurationDuplicateDialogTitle = 2131755782;
			
			public const int SettingConfigurationInitialSetting = 2131755783;
			
			public const int SettingConfigurationMenuCreate = 2131755784;
			
			public const int SettingConfigurationMenuDuplicate = 2131755785;
			
			public const int SettingConfigurationMenuRemove = 2131755786;
			
			public const int SettingConfigurationMenuRename = 2131755787;
			
			public const int SettingConfigurationMenuSelect = 2131755788;
			
			public const int SettingConfigurationMessage = 2131755789;
			
			public const int SettingConfigurationNoCaptionMessage = 2131755790;
			
			public const int SettingConfigurationNoConfigurationsMessage = 2131755791;
			
			public const int SettingConfigurationNoNameMessage = 2131755792;
			
			public const int SettingConfigurationRemoveDialogMessage = 2131755793;
			
			public const int SettingConfigurationRemoveDialogRemoveButton = 2131755794;
			
			public const int SettingConfigurationRemoveDialogTitle = 2131755795;
			
			public const int SettingConfigurationRenameDialogCaptionHint = 2131755796;
			
			public const int SettingConfigurationRenameDialogMessage = 2131755797;
			
			public const int SettingConfigurationRenameDialogNameHint = 2131755798;
			
			public const int SettingConfigurationRenameDialogRenameButton = 2131755799;
			
			public const int SettingConfigurationRenameDialogTitle = 2131755800;
			
			public const int SettingConfigurationSyncButton = 2131755801;
			
			/// <summary>
			/// The SettingGnssCorrection* constants run from 2131755802 to 2131755827. The three
			/// OtherTypeRadio* options are 2131755818 to 2131755820, and the two NtripClientRadio*
			/// options are 2131755812 and 2131755813.
			/// </summary>
			public const int SettingGnssCorrectionCasterSwitch = 2131755802;
			
			public const int SettingGnssCorrectionCompleted = 2131755803;
			
			public const int SettingGnssCorrectionEGCast = 2131755804;
			
			public const int SettingGnssCorrectionHokurenPort = 2131755805;
			
			public const int SettingGnssCorrectionHokurenSwitch = 2131755806;
			
			public const int SettingGnssCorrectionHokurenUserName = 2131755807;
			
			public const int SettingGnssCorrectionHost = 2131755808;
			
			public const int SettingGnssCorrectionMasterSwitch = 2131755809;
			
			public const int SettingGnssCorrectionMessage = 2131755810;
			
			public const int SettingGnssCorrectionNotSendSettings = 2131755811;
			
			public const int SettingGnssCorrectionNtripClientRadioDevice = 2131755812;
			
			public const int SettingGnssCorrectionNtripClientRadioNavi = 2131755813;
			
			public const int SettingGnssCorrectionNtripClientText = 2131755814;
			
			public const int SettingGnssCorrectionNtripPassword = 2131755815;
			
			public const int SettingGnssCorrectionNtripPath = 2131755816;
			
			public const int SettingGnssCorrectionNtripUser = 2131755817;
			
			public const int SettingGnssCorrectionOtherTypeRadioLoRa = 2131755818;
			
			public const int SettingGnssCorrectionOtherTypeRadioNtripV1 = 2131755819;
			
			public const int SettingGnssCorrectionOtherTypeRadioTcpRaw = 2131755820;
			
			public const int SettingGnssCorrectionOwnMountPoint = 2131755821;
			
			public const int SettingGnssCorrectionPort = 2131755822;
			
			public const int SettingGnssCorrectionSendGxgga = 2131755823;
			
			public const int SettingGnssCorrectionSendSettings = 2131755824;
			
			public const int SettingGnssCorrectionSharedMountPoint = 2131755825;
			
			public const int SettingGnssCorrectionShowPassword = 2131755826;
			
			public const int SettingGnssCorrectionType = 2131755827;
			
			/// <summary>
			/// The eleven SettingGnssSource* constants span 2131755828 (Bluetooth) to 2131755838
			/// (Virtual). SettingGnssSourceMessage sits among them at 2131755834, between Internal
			/// and NtripClient.
			/// </summary>
			public const int SettingGnssSourceBluetooth = 2131755828;
			
			public const int SettingGnssSourceG2 = 2131755829;
			
			public const int SettingGnssSourceGMini = 2131755830;
			
			public const int SettingGnssSourceGMiniR = 2131755831;
			
			public const int SettingGnssSourceGPlus = 2131755832;
			
			public const int SettingGnssSourceInternal = 2131755833;
			
			public const int SettingGnssSourceMessage = 2131755834;
			
			public const int SettingGnssSourceNtripClient = 2131755835;
			
			public const int SettingGnssSourceTcpPort = 2131755836;
			
			public const int SettingGnssSourceUsb = 2131755837;
			
			public const int SettingGnssSourceVirtual = 2131755838;
			
			/// <summary>
			/// SettingHeadsetHookButtonUsageMessage (2131755839) precedes the five usage choices,
			/// None to WiredOnly (2131755840 to 2131755844). TurnWorkStateOff comes before
			/// TurnWorkStateOn because 'f' sorts before 'n'.
			/// </summary>
			public const int SettingHeadsetHookButtonUsageMessage = 2131755839;
			
			public const int SettingHeadsetHookButtonUsageNone = 2131755840;
			
			public const int SettingHeadsetHookButtonUsageToggleWorkState = 2131755841;
			
			public const int SettingHeadsetHookButtonUsageTurnWorkStateOffWhilePushing = 2131755842;
			
			public const int SettingHeadsetHookButtonUsageTurnWorkStateOnWhilePushing = 2131755843;
			
			public const int SettingHeadsetHookButtonUsageWiredOnly = 2131755844;
			
			public const int SettingImplementCenterPositionCautionMessage = 2131755845;
			
			public const int SettingImplementCenterPositionI = 2131755846;
			
			public const int SettingImplementCenterPositionMessage = 2131755847;
			
			public const int SettingImplementCenterPositionX = 2131755848;
			
			public const int SettingImplementCenterPositionY = 2131755849;
			
			/// <summary>
			/// After SettingImplementCenterPositionZ at 2131755850, the next constant,
			/// SettingInterpolateDirection, is 2131755852. So values here do not step by one
			/// everywhere, and an ID cannot be derived from its neighbor by adding one.
			/// </summary>
			public const int SettingImplementCenterPositionZ = 2131755850;
			
			public const int SettingInterpolateDirection = 2131755852;
			
			public const int SettingInterpolateMeasure = 2131755853;
			
			public const int SettingInterpolateMessage = 2131755854;
			
			public const int SettingInterpolatePitch = 2131755855;
			
			public const int SettingInterpolateRoll = 2131755856;
			
			/// <summary>
			/// SettingInterpolateSenserNotAvailable (2131755857) and SettingInterpolateSwitch
			/// (2131755858) follow Roll, since "Se" sorts before "Sw".
			/// </summary>
			public const int SettingInterpolateSenserNotAvailable = 2131755857;
			
			public const int SettingInterpolateSwitch = 2131755858;
			
			public const int SettingLightBarDisplacement = 2131755859;
			
			public const int SettingLightBarMessage = 2131755860;
			
			public const int SettingLightBarNavigation = 2131755861;
			
			/// <summary>
			/// The SettingMenu* constants fill 2131755862 to 2131755894. The nine
			/// SettingMenuHeader* entries sit together at 2131755875 to 2131755883, just before
			/// SettingMenuHeadsetHookButtonUsage, because "Header" sorts before "Headset".
			/// </summary>
			public const int SettingMenuAgriBusGyroCalibration = 2131755862;
			
			public const int SettingMenuAgriBusNow = 2131755863;
			
			public const int SettingMenuAntennaPosition = 2131755864;
			
			public const int SettingMenuAutoDrive = 2131755865;
			
			public const int SettingMenuAutoSteer = 2131755866;
			
			public const int SettingMenuConfiguration = 2131755867;
			
			public const int SettingMenuConnectBluetoothGnss = 2131755868;
			
			public const int SettingMenuDeviceMounting = 2131755869;
			
			public const int SettingMenuFactoryReset = 2131755870;
			
			public const int SettingMenuGnssCorrection = 2131755871;
			
			public const int SettingMenuGnssSource = 2131755872;
			
			public const int SettingMenuGnssTcpPort = 2131755873;
			
			public const int SettingMenuGnssUsbSerial = 2131755874;
			
			public const int SettingMenuHeaderAutoSteer = 2131755875;
			
			public const int SettingMenuHeaderConfiguration = 2131755876;
			
			public const int SettingMenuHeaderConnect = 2131755877;
			
			public const int SettingMenuHeaderExternalDevice = 2131755878;
			
			public const int SettingMenuHeaderGeneral = 2131755879;
			
			public const int SettingMenuHeaderGnss = 2131755880;
			
			public const int SettingMenuHeaderHeadingAndAttitude = 2131755881;
			
			public const int SettingMenuHeaderImplement = 2131755882;
			
			public const int SettingMenuHeaderVehicle = 2131755883;
			
			public const int SettingMenuHeadsetHookButtonUsage = 2131755884;
			
			public const int SettingMenuImplementCenterPosition = 2131755885;
			
			public const int SettingMenuInterpolate = 2131755886;
			
			public const int SettingMenuLightBar = 2131755887;
			
			public const int SettingMenuRearHitchRefPosition = 2131755888;
			
			public const int SettingMenuShowMap = 2131755889;
			
			public const int SettingMenuSmoothing = 2131755890;
			
			public const int SettingMenuVehicleSymbol = 2131755891;
			
			public const int SettingMenuVolume = 2131755892;
			
			public const int SettingMenuWorkTrack = 2131755893;
			
			public const int SettingMenuWorkWidthGuidanceInterval = 2131755894;
			
			public const int SettingNeedToLogin = 2131755895;
			
			/// <summary>
			/// The SettingRearHitchRefPosition* constants (2131755896 to 2131755901) run
			/// CautionMessage, H, Message, X, Y, Z. This is the same interleaving as the antenna
			/// group, with H in place of G.
			/// </summary>
			public const int SettingRearHitchRefPositionCautionMessage = 2131755896;
			
			public const int SettingRearHitchRefPositionH = 2131755897;
			
			public const int SettingRearHitchRefPositionMessage = 2131755898;
			
			public const int SettingRearHitchRefPositionX = 2131755899;
			
			public const int SettingRearHitchRefPositionY = 2131755900;
			
			public const int SettingRearHitchRefPositionZ = 2131755901;
			
			/// <summary>
			/// SettingShowMap0, SettingShowMap100 and SettingShowMap50 take 2131755902, 2131755903
			/// and 2131755904. Digits compare one character at a time, so "100" sorts before "50"
			/// and the IDs do not rise with the numbers in the names.
			/// </summary>
			public const int SettingShowMap0 = 2131755902;
			
			public const int SettingShowMap100 = 2131755903;
			
			public const int SettingShowMap50 = 2131755904;
			
			public const int SettingShowMapExcuse = 2131755905;
			
			public const int SettingShowMapMessage = 2131755906;
			
			/// <summary>
			/// The SettingSmoothing* constants (2131755907 to 2131755913) run AccelLowPassRatio,
			/// CautionMessage1, CautionMessage2, GyroLowPassRatio, HeadingLowPassRatio, Message and
			/// SetDefaultValue, in alphabetical order.
			/// </summary>
			public const int SettingSmoothingAccelLowPassRatio = 2131755907;
			
			public const int SettingSmoothingCautionMessage1 = 2131755908;
			
			public const int SettingSmoothingCautionMessage2 = 2131755909;
			
			public const int SettingSmoothingGyroLowPassRatio = 2131755910;
			
			public const int SettingSmoothingHeadingLowPassRatio = 2131755911;
			
			public const int SettingSmoothingMessage = 2131755912;
			
			public const int SettingSmoothingSetDefaultValue = 2131755913;
			
			/// <summary>
			/// SettingSpecificPoint* and SettingVehicleSymbol* share the endings AlphaRatio,
			/// Caption and ZoomRatio. AlphaRatio and Caption are 21 apart (2131755914 against
			/// 2131755935). ZoomRatio is 23 apart (2131755916 against 2131755939), because
			/// VehicleSymbol adds Message and SetDefaultValue before its ZoomRatio.
			/// </summary>
			public const int SettingSpecificPointAlphaRatio = 2131755914;
			
			public const int SettingSpecificPointCaption = 2131755915;
			
			public const int SettingSpecificPointZoomRatio = 2131755916;
			
			public const int SettingStandardPlanIsNeeded = 2131755917;
			
			public const int SettingStandardPlanIsNeededMessage = 2131755918;
			
			public const int SettingStandardPlanIsNeededSeeAboutStd = 2131755919;
			
			/// <summary>
			/// The SettingTcpPort* constants (2131755920 to 2131755924) run HostDigits, HostHeader,
			/// Message, PortHeader, UseLocalhost.
			/// </summary>
			public const int SettingTcpPortHostDigits = 2131755920;
			
			public const int SettingTcpPortHostHeader = 2131755921;
			
			public const int SettingTcpPortMessage = 2131755922;
			
			public const int SettingTcpPortPortHeader = 2131755923;
			
			public const int SettingTcpPortUseLocalhost = 2131755924;
			
			/// <summary>
			/// SettingTitle (2131755925) precedes SettingTitleAutoSteer through SettingTitleVehicle
			/// (2131755926 to 2131755930), as the prefix of each.
			/// </summary>
			public const int SettingTitle = 2131755925;
			
			public const int SettingTitleAutoSteer = 2131755926;
			
			public const int SettingTitleGnss = 2131755927;
			
			public const int SettingTitleImplement = 2131755928;
			
			public const int SettingTitleOther = 2131755929;
			
			public const int SettingTitleVehicle = 2131755930;
			
			/// <summary>
			/// SettingUnitImperial and SettingUnitMetric (2131755931, 2131755933) surround
			/// SettingUnitMessage (2131755932). The shorter UnitImperial and UnitMetric
			/// (2131756065, 2131756066) are separate IDs.
			/// </summary>
			public const int SettingUnitImperial = 2131755931;
			
			public const int SettingUnitMessage = 2131755932;
			
			public const int SettingUnitMetric = 2131755933;
			
			public const int SettingUsbSerialMessage = 2131755934;
			
			public const int SettingVehicleSymbolAlphaRatio = 2131755935;
			
			public const int SettingVehicleSymbolCaption = 2131755936;
			
			public const int SettingVehicleSymbolMessage = 2131755937;
			
			public const int SettingVehicleSymbolSetDefaultValue = 2131755938;
			
			public const int SettingVehicleSymbolZoomRatio = 2131755939;
			
			/// <summary>
			/// SettingVolumeMessage and SettingVolumeSwitch (2131755940, 2131755941) are followed
			/// by five SettingWorkTrack* constants at 2131755942 to 2131755946.
			/// </summary>
			public const int SettingVolumeMessage = 2131755940;
			
			public const int SettingVolumeSwitch = 2131755941;
			
			public const int SettingWorkTrackAutoMergeTaskRecord = 2131755942;
			
			public const int SettingWorkTrackDefaultFill = 2131755943;
			
			public const int SettingWorkTrackHiddenPastWorkTrack = 2131755944;
			
			public const int SettingWorkTrackMessage = 2131755945;
			
			public const int SettingWorkTrackTranslucentPastWorkTrack = 2131755946;
			
			/// <summary>
			/// SettingWorkWidthGuidanceIntervalButton and SettingWorkWidthGuidanceIntervalMessage
			/// (2131755947, 2131755948) close the Setting range, which
			/// SettingActivityAllowFullScreen opened at 2131755668.
			/// </summary>
			public const int SettingWorkWidthGuidanceIntervalButton = 2131755947;
			
			public const int SettingWorkWidthGuidanceIntervalMessage = 2131755948;
			
			/// <summary>
			/// ShowInfoOfConnectDescription (2131755949) and ShowPassword (2131755950) come before
			/// the SignIn, SignOut and SignUp names, since 'h' sorts before 'i'.
			/// </summary>
			public const int ShowInfoOfConnectDescription = 2131755949;
			
			public const int ShowPassword = 2131755950;
			
			/// <summary>
			/// The six SignIn* names take 2131755951 to 2131755956. SignOut* (2131755957,
			/// 2131755958) then precedes SignUp* (2131755959 to 2131755963), because 'O' sorts
			/// before 'U'.
			/// </summary>
			public const int SignInButton = 2131755951;
			
			public const int SignInPasswordHint = 2131755952;
			
			public const int SignInTitle = 2131755953;
			
			public const int SignInWithEmail = 2131755954;
			
			public const int SignInWithGoogle = 2131755955;
			
			public const int SignInWithGoogleButton = 2131755956;
			
			public const int SignOutDescription = 2131755957;
			
			public const int SignOutTitle = 2131755958;
			
			public const int SignUpIsFree = 2131755959;
			
			public const int SignUpPasswordHint = 2131755960;
			
			public const int SignUpTitle = 2131755961;
			
			public const int SignUpWithEmail = 2131755962;
			
			public const int SignUpWithGoogle = 2131755963;
			
			/// <summary>
			/// Slant_Name (2131755964) and Speed_Name (2131755965) precede the StandardPlan*
			/// constants, since "Sl" and "Sp" sort before "St".
			/// </summary>
			public const int Slant_Name = 2131755964;
			
			public const int Speed_Name = 2131755965;
			
			public const int StandardPlanDisplayName = 2131755966;
			
			public const int StandardPlanIsNeededDialogShowIntroButtonText = 2131755967;
			
			public const int StandardPlanIsNeededMessage = 2131755968;
			
			/// <summary>
			/// The StandardPlanPrice* constants (2131755969 to 2131755976) run ForMonth,
			/// ForMonthBatch, ForMonthForYear, ForYear, ForYearNotice, ForYearPerMonth, PerMonth,
			/// PerYear by spelling.
			/// </summary>
			public const int StandardPlanPriceForMonth = 2131755969;
			
			public const int StandardPlanPriceForMonthBatch = 2131755970;
			
			public const int StandardPlanPriceForMonthForYear = 2131755971;
			
			public const int StandardPlanPriceForYear = 2131755972;
			
			public const int StandardPlanPriceForYearNotice = 2131755973;
			
			public const int StandardPlanPriceForYearPerMonth = 2131755974;
			
			public const int StandardPlanPricePerMonth = 2131755975;
			
			public const int StandardPlanPricePerYear = 2131755976;
			
			/// <summary>
			/// status_bar_notification_info_overflow (2131756248) is the third-highest value in the
			/// class, just ahead of the two title_* device constants.
			/// </summary>
			public const int status_bar_notification_info_overflow = 2131756248;
			
			/// <summary>
			/// StorageAccountOver (2131755977) follows StandardPlanPricePerYear because "Sto" sorts
			/// after "Sta". The Switch* constants come next at 2131755978 to 2131755980.
			/// </summary>
			public const int StorageAccountOver = 2131755977;
			
			public const int SwitchManualOperationDialogMessage = 2131755978;
			
			public const int SwitchManualOperationDialogTitle = 2131755979;
			
			public const int SwitchSettingsOnSignOut = 2131755980;
			
			/// <summary>
			/// The SyncConnect* constants fill 2131755981 to 2131755999. Messages with _Download
			/// and _Upload variants form trios in the order base, _Download, _Upload, for example
			/// CompletedMessage at 2131755988, 2131755989 and 2131755990. Unsuffixed singles such
			/// as SyncConnectErrorMessage (2131755994) interleave with these trios, so pick by name
			/// rather than by offset.
			/// </summary>
			public const int SyncConnectAlreadyRunningErrorMessage = 2131755981;
			
			public const int SyncConnectCancelledMessage = 2131755982;
			
			public const int SyncConnectCancelledMessage_Download = 2131755983;
			
			public const int SyncConnectCancelledMessage_Upload = 2131755984;
			
			/// <summary>
			/// The SyncConnectCanselledApi trio (2131755985 to 2131755987) follows the
			/// CancelledMessage trio because, after "SyncConnectCan", 'c' sorts before 's'.
			/// </summary>
			public const int SyncConnectCanselledApi = 2131755985;
			
			public const int SyncConnectCanselledApi_Download = 2131755986;
			
			public const int SyncConnectCanselledApi_Upload = 2131755987;
			
			public const int SyncConnectCompletedMessage = 2131755988;
			
			public const int SyncConnectCompletedMessage_Download = 2131755989;
			
			public const int SyncConnectCompletedMessage_Upload = 2131755990;
			
			/// <summary>
			/// The CompletedSomeErrorsMessage trio (2131755991 to 2131755993) follows the
			/// CompletedMessage trio because 'M' sorts before 'S'.
			/// </summary>
			public const int SyncConnectCompletedSomeErrorsMessage = 2131755991;
			
			public const int SyncConnectCompletedSomeErrorsMessage_Download = 2131755992;
			
			public const int SyncConnectCompletedSomeErrorsMessage_Upload = 2131755993;
			
			public const int SyncConnectErrorMessage = 2131755994;
			
			/// <summary>
			/// SyncConnectErrorMessageFormatBase and its _Download and _Upload forms (2131755995 to
			/// 2131755997) follow the plain SyncConnectErrorMessage (2131755994), whose name is a
			/// prefix of theirs.
			/// </summary>
			public const int SyncConnectErrorMessageFormatBase = 2131755995;
			
			public const int SyncConnectErrorMessageFormatBase_Download = 2131755996;
			
			public const int SyncConnectErrorMessageFormatBase_Upload = 2131755997;
			
			public const int SyncConnectInfoErrorMessage = 2131755998;
			
			public const int SyncConnectStartedMessage = 2131755999;
			
			/// <summary>
			/// TaskInfo (2131756000) precedes TaskRecord (2131756001) and the TaskRecordFragment*
			/// entries (2131756002 to 2131756010).
			/// </summary>
			public const int TaskInfo = 2131756000;
			
			public const int TaskRecord = 2131756001;
			
			public const int TaskRecordFragmentCantMerge = 2131756002;
			
			public const int TaskRecordFragmentCreatedTime = 2131756003;
			
			public const int TaskRecordFragmentDifferentUserNameMessage = 2131756004;
			
			public const int TaskRecordFragmentDifferentUserNameTitle = 2131756005;
			
			public const int TaskRecordFragmentEmptyStateText = 2131756006;
			
			public const int TaskRecordFragmentEndTime = 2131756007;
			
			public const int TaskRecordFragmentName = 2131756008;
			
			public const int TaskRecordFragmentNothing = 2131756009;
			
			/// <summary>
			/// TaskRecordFragmentNothing (2131756009) precedes TaskRecordFragmentNothingNearBy
			/// (2131756010). TermsAndPrivacy and TermsOfService follow at 2131756011 and
			/// 2131756012.
			/// </summary>
			public const int TaskRecordFragmentNothingNearBy = 2131756010;
			
			public const int TermsAndPrivacy = 2131756011;
			
			public const int TermsOfService = 2131756012;
			
			public const int title_other_devices = 2131756249;
			
			public const int title_paired_devices = 2131756250;
			
			/// <summary>
			/// The ToastText* constants hold 2131756016 to 2131756043. ToResetPasswordButton,
			/// ToSignInButton and ToSignUpButton, declared after them, hold the smaller 2131756013
			/// to 2131756015, because after "To" the capitals 'R' and 'S' sort before the 'a' of
			/// "Toast".
			/// </summary>
			public const int ToastTextABPointsFound = 2131756016;
			
			public const int ToastTextABPointsNotFound = 2131756017;
			
			public const int ToastTextAPointNotRegistered = 2131756018;
			
			public const int ToastTextAPointRegistered = 2131756019;
			
			public const int ToastTextBPointCanNotChangeInCurvedRefLine = 2131756020;
			
			public const int ToastTextBPointNotRegistered = 2131756021;
			
			public const int ToastTextBPointRegistered = 2131756022;
			
			public const int ToastTextDirTrimFormatBase = 2131756023;
			
			public const int ToastTextEnteredToFieldFormatBase = 2131756024;
			
			public const int ToastTextGnssNotAvailable = 2131756025;
			
			public const int ToastTextLeavedFromFieldFormatBase = 2131756026;
			
			public const int ToastTextLeft = 2131756027;
			
			public const int ToastTextNeedsALongPress = 2131756028;
			
			public const int ToastTextOriginalRefPointRecalced = 2131756029;
			
			public const int ToastTextOriginalRefPointResumed = 2131756030;
			
			public const int ToastTextRefLineNotExists = 2131756031;
			
			public const int ToastTextRefPointIsNotModified = 2131756032;
			
			public const int ToastTextRefPointUpdated = 2131756033;
			
			public const int ToastTextRight = 2131756034;
			
			public const int ToastTextSideTrimFormatBase = 2131756035;
			
			/// <summary>
			/// ToastTextSlideButtonLeft and ToastTextSlideButtonRight (2131756036, 2131756037) are
			/// distinct from ToastTextLeft (2131756027) and ToastTextRight (2131756034).
			/// </summary>
			public const int ToastTextSlideButtonLeft = 2131756036;
			
			public const int ToastTextSlideButtonRight = 2131756037;
			
			public const int ToastTextStandardSubscriptionIsNeededToUseInformationTray = 2131756038;
			
			public const int ToastTextStandardSubscriptionIsNeededToUseThisFunction = 2131756039;
			
			public const int ToastTextStartPointIsNeeded = 2131756040;
			
			public const int ToastTextStickOutField = 2131756041;
			
			public const int ToastTextStoredRefLineNotExists = 2131756042;
			
			public const int ToastTextWrongDirection = 2131756043;
			
			/// <summary>
			/// The ToolTips* constants (2131756044 to 2131756046) come after every ToastText*
			/// value, since "Too" sorts after "Toa".
			/// </summary>
			public const int ToolTipsDropPins = 2131756044;
			
			public const int ToolTipsField = 2131756045;
			
			public const int ToolTipsStart = 2131756046;
			
			public const int ToResetPasswordButton = 2131756013;
			
			public const int ToSignInButton = 2131756014;
			
			public const int ToSignUpButton = 2131756015;
			
			/// <summary>
			/// TrialPeriodDescription (2131756047) and TurnOnGPSDialogMessage (2131756048) precede
			/// the Tutorial* run (2131756049 to 2131756063).
			/// </summary>
			public const int TrialPeriodDescription = 2131756047;
			
			public const int TurnOnGPSDialogMessage = 2131756048;
			
			/// <summary>
			/// TutorialActivity* (2131756049 to 2131756052) and TutorialStandardPlanSubscribe*
			/// (2131756053 to 2131756056) precede TutorialTermText (2131756057). TutorialTermText
			/// comes just before its _PolicyPattern and _TermPattern variants at 2131756058 and
			/// 2131756059.
			/// </summary>
			public const int TutorialActivityAllowPermission = 2131756049;
			
			public const int TutorialActivityAllowPermissionBtn = 2131756050;
			
			public const int TutorialActivityAllowPermissionDesc = 2131756051;
			
			public const int TutorialActivityToSignIn = 2131756052;
			
			public const int TutorialStandardPlanSubscribeBtn = 2131756053;
			
			public const int TutorialStandardPlanSubscribeExplanation = 2131756054;
			
			public const int TutorialStandardPlanSubscribeHasPurchased = 2131756055;
			
			public const int TutorialStandardPlanSubscribeNotNow = 2131756056;
			
			public const int TutorialTermText = 2131756057;
			
			public const int TutorialTermText_PolicyPattern = 2131756058;
			
			public const int TutorialTermText_TermPattern = 2131756059;
			
			/// <summary>
			/// TutorialTitleText_BasicFunction (2131756060) precedes TutorialToLandScape
			/// (2131756061) because 'i' sorts before 'o'. The two Welcome entries follow at
			/// 2131756062 and 2131756063.
			/// </summary>
			public const int TutorialTitleText_BasicFunction = 2131756060;
			
			public const int TutorialToLandScape = 2131756061;
			
			public const int TutorialWelcomeDesc = 2131756062;
			
			public const int TutorialWelcomeText = 2131756063;
			
			/// <summary>
			/// UnitArcDegree, UnitImperial and UnitMetric (2131756064 to 2131756066) are followed
			/// by UpgradeToStandardPlanButton (2131756067) and the four Validation* entries
			/// (2131756068 to 2131756071).
			/// </summary>
			public const int UnitArcDegree = 2131756064;
			
			public const int UnitImperial = 2131756065;
			
			public const int UnitMetric = 2131756066;
			
			public const int UpgradeToStandardPlanButton = 2131756067;
			
			public const int ValidationBadEmail = 2131756068;
			
			public const int ValidationIncorrectPassword = 2131756069;
			
			public const int ValidationInvalidPassword = 2131756070;
			
			public const int ValidationTextRequired = 2131756071;
			
			/// <summary>
			/// WebViewActivityOpenInBrowser (2131756072) is distinct from both OpenInBrowser
			/// (2131755619) and DocFormMenuItemOpenAgriBusWebInBrowser (2131755288).
			/// </summary>
			public const int WebViewActivityOpenInBrowser = 2131756072;
			
			/// <summary>
			/// The WorkReport* constants fill 2131756073 to 2131756095, ending the capitalized
			/// block. ChooseDay, ChooseMonth and ChooseWeek (2131756074 to 2131756076) are
			/// alphabetical, so Month falls between Day and Week.
			/// </summary>
			public const int WorkReportAvgSpeed = 2131756073;
			
			public const int WorkReportChooseDay = 2131756074;
			
			public const int WorkReportChooseMonth = 2131756075;
			
			public const int WorkReportChooseWeek = 2131756076;
			
			public const int WorkReportDay = 2131756077;
			
			/// <summary>
			/// The WorkReportExport* constants (2131756078 to 2131756081) run CalendarNotFound,
			/// IsComplete, SelectCalendar, ToCalendar.
			/// </summary>
			public const int WorkReportExportCalendarNotFound = 2131756078;
			
			public const int WorkReportExportIsComplete = 2131756079;
			
			public const int WorkReportExportSelectCalendar = 2131756080;
			
			public const int WorkReportExportToCalendar = 2131756081;
			
			public const int WorkReportFailLoadMap = 2131756082;
			
			public const int WorkReportLoadTaskRecord = 2131756083;
			
			public const int WorkReportMileage = 2131756084;
			
			public const int WorkReportMonth = 2131756085;
			
			public const int WorkReportNoMapData = 2131756086;
			
			/// <summary>
			/// The three WorkReportTab* constants are consecutive (2131756087 to 2131756089). The
			/// standalone WorkReportDay, WorkReportMonth, WorkReportWeek and WorkReportYear are
			/// spread out at 2131756077, 2131756085, 2131756092 and 2131756095.
			/// </summary>
			public const int WorkReportTabDaily = 2131756087;
			
			public const int WorkReportTabMonthly = 2131756088;
			
			public const int WorkReportTabWeekly = 2131756089;
			
			public const int WorkReportTitle = 2131756090;
			
			public const int WorkReportTotalWorks = 2131756091;
			
			public const int WorkReportWeek = 2131756092;
			
			/// <summary>
			/// WorkReportWorkedArea is declared before WorkReportWorkTime but numbered after it,
			/// 2131756094 against 2131756093. After "WorkReportWork", capital 'T' (84) sorts before
			/// 'e' (101).
			/// </summary>
			public const int WorkReportWorkedArea = 2131756094;
			
			public const int WorkReportWorkTime = 2131756093;
			
			/// <summary>
			/// WorkReportYear holds 2131756095, the highest capitalized value. The next number,
			/// 2131756096, belongs to abc_action_bar_home_description at the top of the class, so
			/// the two blocks meet without a gap.
			/// </summary>
			public const int WorkReportYear = 2131756095;
		}
	}
}
#pragma warning restore 1591

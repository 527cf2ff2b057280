#pragma warning disable 1591

namespace Aid.AgriBusNavi {
	
	
	public partial class Resource {
		
		public partial class Id {
			
			public const int AboutAutoSteerCloseButton = 2131230721;
			
			public const int AboutAutoSteerGotoWebButton = 2131230722;
			
			public const int AboutAutoSteerLayout = 2131230723;
			
			public const int AboutConnectCloseButton = 2131230724;
			
			public const int AboutConnectContentWebView = 2131230725;
			
			public const int AboutConnectLayout = 2131230726;
			
			public const int AboutConnectRagistrationButton = 2131230727;
			
			public const int AboutConnectSignInButton = 2131230728;
			
			public const int AboutGnssDevicesCheckBox = 2131230729;
			
			public const int AboutGnssDevicesCloseButton = 2131230730;
			
			public const int AboutGnssDevicesContentWebView = 2131230731;
			
			public const int AboutGnssDevicesGotoWebButton = 2131230732;
			
			public const int AboutGnssDevicesLayout = 2131230733;
			
			public const int AboutStandardPlanCloseButton = 2131230734;
			
			public const int AboutStandardPlanContentWebView = 2131230735;
			
			public const int AboutStandardPlanLayout = 2131230736;
			
			public const int AboutStandardPlanUpgradePlanButton = 2131230737;

			public const int AboutThisSoftware = 2131230738;

			public const int AboutThisSoftwareActivityLL = 2131230739;

			public const int AboutThisSoftwareActivityToolbar = 2131230740;

			public const int accelerate = 2131232164;

			public const int accessibility_action_clickable_span = 2131232165;

			public const int accessibility_custom_action_0 = 2131232166;

			public const int accessibility_custom_action_1 = 2131232167;

			public const int accessibility_custom_action_10 = 2131232168;

			public const int accessibility_custom_action_11 = 2131232169;

			public const int accessibility_custom_action_12 = 2131232170;

			public const int accessibility_custom_action_13 = 2131232171;

			public const int accessibility_custom_action_14 = 2131232172;

			public const int accessibility_custom_action_15 = 2131232173;

			public const int accessibility_custom_action_16 = 2131232174;

			public const int accessibility_custom_action_17 = 2131232175;

			public const int accessibility_custom_action_18 = 2131232176;

			public const int accessibility_custom_action_19 = 2131232177;

			public const int accessibility_custom_action_2 = 2131232178;

			public const int accessibility_custom_action_20 = 2131232179;

			public const int accessibility_custom_action_21 = 2131232180;

			public const int accessibility_custom_action_22 = 2131232181;

			public const int accessibility_custom_action_23 = 2131232182;

			public const int accessibility_custom_action_24 = 2131232183;

			public const int accessibility_custom_action_25 = 2131232184;

			public const int accessibility_custom_action_26 = 2131232185;

			public const int accessibility_custom_action_27 = 2131232186;

			public const int accessibility_custom_action_28 = 2131232187;

			public const int accessibility_custom_action_29 = 2131232188;

			public const int accessibility_custom_action_3 = 2131232189;

			public const int accessibility_custom_action_30 = 2131232190;

			public const int accessibility_custom_action_31 = 2131232191;

			public const int accessibility_custom_action_4 = 2131232192;

			public const int accessibility_custom_action_5 = 2131232193;

			public const int accessibility_custom_action_6 = 2131232194;

			public const int accessibility_custom_action_7 = 2131232195;

			public const int accessibility_custom_action_8 = 2131232196;

			public const int accessibility_custom_action_9 = 2131232197;

			public const int AccountFragmentBack = 2131230741;

			public const int AccountFragmentChangePassword = 2131230742;

			public const int AccountFragmentChangeUserInfoOnWeb = 2131230743;

			public const int AccountFragmentChangeUserInfoTitle1 = 2131230744;

			public const int AccountFragmentChangeUserInfoTitle2 = 2131230745;

			public const int AccountFragmentChangeUserInfoTitleGoogle = 2131230746;

			public const int AccountFragmentEmailSignUpButtonProgress = 2131230747;

			public const int AccountFragmentEmailText = 2131230748;

			public const int AccountFragmentFreeTrialBar = 2131230749;

			public const int AccountFragmentGoogleSignInButtonProgress = 2131230751;

			public const int AccountFragmentGoToSyncAdapter = 2131230750;

			public const int AccountFragmentLayout = 2131230752;

			public const int AccountFragmentMyBaseStation = 2131230753;

			public const int AccountFragmentPasswordText = 2131230754;

			public const int AccountFragmentPurchaseStandardPlanDesc = 2131230755;

			public const int AccountFragmentPurchaseStandardPlanTitle = 2131230756;

			public const int AccountFragmentRegisterButton = 2131230757;

			public const int AccountFragmentRegistrationMeritText = 2131230758;

			public const int AccountFragmentRegistrationMeritTextUnderLine = 2131230759;

			public const int AccountFragmentSelectPlanDialogButtonBgView = 2131230760;

			public const int AccountFragmentSelectPlanDialogLLMonth = 2131230761;

			public const int AccountFragmentSelectPlanDialogLLYear = 2131230762;

			public const int AccountFragmentSelectPlanDialogSubscribeMonth = 2131230763;

			public const int AccountFragmentSelectPlanDialogSubscribeYear = 2131230764;

			public const int AccountFragmentSelectPlanDialogTitle = 2131230765;

			public const int AccountFragmentSelectPlanMonthPriceForYear = 2131230766;

			public const int AccountFragmentSelectPlanMonthPricePerMonth = 2131230767;

			public const int AccountFragmentSelectPlanYearPriceForYear = 2131230768;

			public const int AccountFragmentSignInText = 2131230770;

			public const int AccountFragmentSignInTextUnderLine = 2131230771;

			public const int AccountFragmentSignOut = 2131230772;

			public const int AccountFragmentSignUpBtn = 2131230773;

			public const int AccountFragmentSignUpFormRL = 2131230774;

			public const int AccountFragmentSignUpRL = 2131230775;

			public const int AccountFragmentSignUpTitleM = 2131230776;

			public const int AccountFragmentSignUpWithEmailButton = 2131230777;

			public const int AccountFragmentSigUpTitle = 2131230769;

			public const int AccountFragmentStandardBudge = 2131230778;

			public const int AccountFragmentStandardInfoAboutStandard = 2131230779;

			public const int AccountFragmentStandardInfoGooglePlay = 2131230780;

			public const int AccountFragmentStandardInfoLine1 = 2131230781;

			public const int AccountFragmentStandardInfoLine2 = 2131230782;

			public const int AccountFragmentStandardInfoStatus = 2131230783;

			public const int AccountFragmentStandardInfoStatus2 = 2131230784;

			public const int AccountFragmentStandardInfoTitle1 = 2131230785;

			public const int AccountFragmentStandardPlanIcon = 2131230786;

			public const int AccountFragmentStandardPlanJoinedAt = 2131230787;

			public const int AccountFragmentStandardPlanJoinedAt2 = 2131230788;

			public const int AccountFragmentStandardPlanTitle = 2131230789;

			public const int AccountFragmentSubscription2RL = 2131230790;

			public const int AccountFragmentSubscriptionRL = 2131230791;

			public const int AccountFragmentSyncStart = 2131230792;

			public const int AccountFragmentSyncStop = 2131230793;

			public const int AccountFragmentSyncStopRippleView = 2131230794;

			public const int AccountFragmentTab1 = 2131230795;

			public const int AccountFragmentTab1UnderLine = 2131230796;

			public const int AccountFragmentTab2 = 2131230797;

			public const int AccountFragmentTab2UnderLine = 2131230798;

			public const int AccountFragmentToolbar = 2131230799;

			public const int AccountFragmentUserEmail = 2131230800;

			public const int AccountFragmentUserIcon = 2131230801;

			public const int AccountFragmentUserInfo2RL = 2131230802;

			public const int AccountFragmentUserInfoLine1 = 2131230803;

			public const int AccountFragmentUserInfoLine2 = 2131230804;

			public const int AccountFragmentUserInfoLine3 = 2131230805;

			public const int AccountFragmentUserInfoRL = 2131230806;

			public const int AccountFragmentUserNickName = 2131230807;

			public const int AccountFragmentWithdrawal = 2131230808;

			public const int actions = 2131232222;

			public const int action_bar = 2131232198;

			public const int action_bar_activity_content = 2131232199;

			public const int action_bar_container = 2131232200;

			public const int action_bar_root = 2131232201;

			public const int action_bar_spinner = 2131232202;

			public const int action_bar_subtitle = 2131232203;

			public const int action_bar_title = 2131232204;

			public const int action_container = 2131232205;

			public const int action_context_bar = 2131232206;

			public const int action_demo_tutorialcard = 2131232207;

			public const int action_divider = 2131232208;

			public const int action_download = 2131232209;

			public const int action_hide_howtocard = 2131232210;

			public const int action_hide_tutorialcard = 2131232211;

			public const int action_image = 2131232212;

			public const int action_launch_setting_activity = 2131232213;

			public const int action_menu_divider = 2131232214;

			public const int action_menu_presenter = 2131232215;

			public const int action_mode_bar = 2131232216;

			public const int action_mode_bar_stub = 2131232217;

			public const int action_mode_close_button = 2131232218;

			public const int action_open_browser = 2131232219;

			public const int action_text = 2131232220;

			public const int action_upload = 2131232221;

			public const int activity_chooser_view_content = 2131232223;

			public const int @add = 2131232236;

			public const int adjust_height = 2131232237;

			public const int adjust_width = 2131232238;

			public const int adsBannerView = 2131232239;

			public const int AdsCard = 2131230809;

			public const int ad_advertiser = 2131232224;

			public const int ad_app_icon = 2131232225;

			public const int ad_body = 2131232226;

			public const int ad_call_to_action = 2131232227;

			public const int ad_headline = 2131232228;

			public const int ad_left_panel = 2131232229;

			public const int ad_mark = 2131232230;

			public const int ad_media = 2131232231;

			public const int ad_price = 2131232232;

			public const int ad_right_panel = 2131232233;

			public const int ad_stars = 2131232234;

			public const int ad_store = 2131232235;

			public const int AfterFinishNaviFormActivityCenter = 2131230810;

			public const int AfterFinishNaviFormActivityMapView = 2131230811;

			public const int AfterFinishNaviFormActivitySummaryLL1 = 2131230812;

			public const int AfterFinishNaviFormActivitySummaryLL2 = 2131230813;

			public const int AfterFinishNaviFormActivitySummarySubTitle = 2131230814;

			public const int AfterFinishNaviFormActivitySuspendRL = 2131230815;

			public const int AfterFinishNaviFormActivitySuspendSubTitle = 2131230816;

			public const int AfterFinishNaviFormActivityToolbar = 2131230817;

			public const int AfterFinishNaviFormActivity_GoToWorkReportBtn = 2131230818;

			public const int AfterFinishNaviFormActivity_MergeBtn = 2131230819;

			public const int AfterFinishNaviFormActivity_NeedPurchase = 2131230820;

			public const int AfterFinishNaviFormActivity_OperationType = 2131230821;

			public const int AfterFinishNaviFormActivity_OperationTypeChangeBtn = 2131230822;

			public const int AfterFinishNaviFormActivity_SuspendCheckBox1 = 2131230823;

			public const int AfterFinishNaviFormActivity_SuspendCheckBox2 = 2131230824;

			public const int AfterFinishNaviFormActivity_SuspendDesc = 2131230825;

			public const int AfterFinishNaviFormActivity_SuspendRefLine = 2131230826;

			public const int AfterFinishNaviFormActivity_SuspendTaskRecord = 2131230827;

			public const int AfterFinishNaviFormActivity_TotalArea = 2131230828;

			public const int AfterFinishNaviFormActivity_TotalDistance = 2131230829;

			public const int AfterFinishNaviFormActivity_Works = 2131230830;

			public const int AgreeCheckBox = 2131230831;

			public const int AlertDialogImageView = 2131230832;

			public const int AlertDialogWithImageView = 2131230833;

			public const int AlertDialogWithImageViewLL = 2131230834;

			public const int AlertDialogWithImageViewText = 2131230835;

			public const int AlertDialogWithImageViewTextOnImage1 = 2131230836;

			public const int AlertDialogWithImageViewTextOnImage2 = 2131230837;

			public const int AlertDialogWithSwitch = 2131230838;

			public const int AlertDialogWithSwitchLayout = 2131230839;

			public const int AlertDialogWithSwitchText = 2131230840;

			public const int alertTitle = 2131232240;

			public const int aligned = 2131232241;

			public const int all = 2131232242;

			public const int AllowPermissionButtonAtBottom = 2131230841;

			public const int AllowPermissionButtonProgress = 2131230842;

			public const int ALT = 2131230720;

			public const int always = 2131232243;

			public const int animateToEnd = 2131232244;

			public const int animateToStart = 2131232245;

			public const int AppNameTextView = 2131230843;

			public const int arc = 2131232246;

			public const int artwork1 = 2131232247;

			public const int artwork1Text = 2131232248;

			public const int artwork2 = 2131232249;

			public const int artwork2Text = 2131232250;

			public const int artwork3 = 2131232251;

			public const int artwork3Text = 2131232252;

			public const int artwork4 = 2131232253;

			public const int artwork4Text = 2131232254;

			public const int artwork4TextTitle = 2131232255;

			public const int artwork5 = 2131232256;

			public const int artwork5Text = 2131232257;

			public const int artwork6 = 2131232258;

			public const int artwork6Text = 2131232259;

			public const int artwork7 = 2131232260;

			public const int artwork7Text = 2131232261;

			public const int artwork8 = 2131232262;

			public const int artwork8Text = 2131232263;

			public const int artwork8TextTitle = 2131232264;

			public const int artwork9 = 2131232265;

			public const int artwork9Text = 2131232266;

			public const int artwork9TextTitle = 2131232267;

			public const int artworkLineText = 2131232268;

			public const int artwork_line = 2131232269;

			public const int asConfigured = 2131232270;

			public const int @async = 2131232271;

			public const int AttributeListViewItemLayout = 2131230844;

			public const int auto = 2131232272;

			public const int autoComplete = 2131232273;

			public const int autoCompleteToEnd = 2131232274;

			public const int autoCompleteToStart = 2131232275;

			public const int AutoSteerFaqDialog1 = 2131230845;

			public const int AutoSteerFaqDialog2 = 2131230846;

			public const int AutoSteerFaqDialog3 = 2131230847;

			public const int AutoSteerFaqDialog4 = 2131230848;

			public const int AutoSteerFaqDialog5 = 2131230849;

			public const int AutoSteerFaqDialog6 = 2131230850;

			public const int AutoSteerFaqDialog7 = 2131230851;

			public const int AutoSteerFaqDialog8 = 2131230852;

			public const int AutoSteerFaqDialogDetail1 = 2131230853;

			public const int AutoSteerFaqDialogDetail2 = 2131230854;

			public const int AutoSteerFaqDialogDetail3 = 2131230855;

			public const int AutoSteerFaqDialogDetail4 = 2131230856;

			public const int AutoSteerFaqDialogDetail5 = 2131230857;

			public const int AutoSteerFaqDialogDetail6 = 2131230858;

			public const int AutoSteerFaqDialogDetail7 = 2131230859;

			public const int AutoSteerFaqDialogDetail8 = 2131230860;

			public const int AutoSteerFaqDialogMessage1 = 2131230861;

			public const int AutoSteerFaqDialogMessage2 = 2131230862;

			public const int AutoSteerFaqDialogMessage3 = 2131230863;

			public const int AutoSteerFaqDialogMessage4 = 2131230864;

			public const int AutoSteerFaqDialogMessage5 = 2131230865;

			public const int AutoSteerFaqDialogMessage6 = 2131230866;

			public const int AutoSteerFaqDialogMessage7 = 2131230867;

			public const int AutoSteerFaqDialogMessage8 = 2131230868;

			public const int AutoSteerFaqDialogTitle = 2131230869;

			public const int AutoSteerSafeUseDialogLayout = 2131230870;

			public const int AutoSteerSafeUseScrollView = 2131230871;

			public const int AutoSteerSafeUseTitleText = 2131230872;

			public const int AutoSteerStatusAlarm = 2131230873;

			public const int AutoSteerStatusAlarmSpace = 2131230874;

			public const int AutoSteerStatusAlarmTitle = 2131230875;

			public const int AutoSteerStatusConnection = 2131230876;

			public const int AutoSteerStatusConnectionSpace = 2131230877;

			public const int AutoSteerStatusConnectionTitle = 2131230878;

			public const int AutoSteerStatusLayout = 2131230879;

			public const int AutoSteerTuningTipsDialog1 = 2131230880;

			public const int AutoSteerTuningTipsDialog2 = 2131230881;

			public const int AutoSteerTuningTipsDialog3 = 2131230882;

			public const int AutoSteerTuningTipsDialog4 = 2131230883;

			public const int AutoSteerTuningTipsDialog5 = 2131230884;

			public const int AutoSteerTuningTipsDialog6 = 2131230885;

			public const int AutoSteerTuningTipsDialog7 = 2131230886;

			public const int AutoSteerTuningTipsDialog8 = 2131230887;

			public const int AutoSteerTuningTipsDialogDetail1 = 2131230888;

			public const int AutoSteerTuningTipsDialogDetail2 = 2131230889;

			public const int AutoSteerTuningTipsDialogDetail3 = 2131230890;

			public const int AutoSteerTuningTipsDialogDetail4 = 2131230891;

			public const int AutoSteerTuningTipsDialogDetail5 = 2131230892;

			public const int AutoSteerTuningTipsDialogDetail6 = 2131230893;

			public const int AutoSteerTuningTipsDialogDetail7 = 2131230894;

			public const int AutoSteerTuningTipsDialogDetail8 = 2131230895;

			public const int AutoSteerTuningTipsDialogMessage1 = 2131230896;

			public const int AutoSteerTuningTipsDialogMessage2 = 2131230897;

			public const int AutoSteerTuningTipsDialogMessage3 = 2131230898;

			public const int AutoSteerTuningTipsDialogMessage4 = 2131230899;

			public const int AutoSteerTuningTipsDialogMessage5 = 2131230900;

			public const int AutoSteerTuningTipsDialogMessage6 = 2131230901;

			public const int AutoSteerTuningTipsDialogMessage7 = 2131230902;

			public const int AutoSteerTuningTipsDialogMessage8 = 2131230903;

			public const int AutoSteerTuningTipsDialogTitle = 2131230904;

			public const int BackupAdImage = 2131230907;

			public const int barrier = 2131232276;

			public const int baseline = 2131232277;

			public const int BeforeCancelSubscriptionAboutStandardPlanBtn = 2131230908;

			public const int BeforeCancelSubscriptionFunctionLL = 2131230909;

			public const int BeforeCancelSubscriptionHowToCancelSubtitle = 2131230910;

			public const int BeforeCancelSubscriptionHowToCancelText = 2131230911;

			public const int BeforeCancelSubscriptionHowToCancelText_Stripe = 2131230912;

			public const int BeforeCancelSubscriptionLayout = 2131230913;

			public const int BeforeCancelSubscriptionManageSubscriptionBtn = 2131230914;

			public const int BeforeCancelSubscriptionManageSubscriptionBtn_Stripe = 2131230915;

			public const int BeforeCancelSubscriptionNoticeLL = 2131230916;

			public const int BeforeCancelSubscriptionNoticeSubtitle = 2131230917;

			public const int BeforeCancelSubscriptionOpenAgriBusWebBtn = 2131230918;

			public const int BeforeCancelSubscriptionTitle1 = 2131230919;

			public const int BeforeCancelSubscriptionTitle2 = 2131230920;

			public const int BeforeCancelSubscriptionToolbar = 2131230921;

			public const int BeforeStartNaviFormFragmentChangeSettingsLL = 2131230922;

			public const int BeforeStartNaviFormFragmentGnssImage = 2131230923;

			public const int BeforeStartNaviFormFragmentGnssSourceCenter = 2131230924;

			public const int BeforeStartNaviFormFragmentGnssSourceText = 2131230925;

			public const int BeforeStartNaviFormFragmentGnssSourceTextBtn = 2131230926;

			public const int BeforeStartNaviFormFragmentGnssSourceTextVal = 2131230927;

			public const int BeforeStartNaviFormFragmentGuidanceWidthEditText = 2131230928;

			public const int BeforeStartNaviFormFragmentGuidanceWidthText = 2131230929;

			public const int BeforeStartNaviFormFragmentLadScapeCenter = 2131230930;

			public const int BeforeStartNaviFormFragmentLayout = 2131230931;

			public const int BeforeStartNaviFormFragmentMapView = 2131230932;

			public const int BeforeStartNaviFormFragmentRestartNoticeRL1 = 2131230933;

			public const int BeforeStartNaviFormFragmentRestartNoticeRL2 = 2131230934;

			public const int BeforeStartNaviFormFragmentRestartRefLine = 2131230935;

			public const int BeforeStartNaviFormFragmentRestartRefLine1 = 2131230936;

			public const int BeforeStartNaviFormFragmentRestartRefLine2 = 2131230937;

			public const int BeforeStartNaviFormFragmentRestartRefLine3 = 2131230938;

			public const int BeforeStartNaviFormFragmentRestartRefLine4 = 2131230939;

			public const int BeforeStartNaviFormFragmentRestartRefLineCheckBox = 2131230940;

			public const int BeforeStartNaviFormFragmentRestartTaskRecord = 2131230941;

			public const int BeforeStartNaviFormFragmentRestartTaskRecord1 = 2131230942;

			public const int BeforeStartNaviFormFragmentRestartTaskRecord2 = 2131230943;

			public const int BeforeStartNaviFormFragmentRestartTaskRecord3 = 2131230944;

			public const int BeforeStartNaviFormFragmentRestartTaskRecord4 = 2131230945;

			public const int BeforeStartNaviFormFragmentRestartTaskRecordCheckBox = 2131230946;

			public const int BeforeStartNaviFormFragmentTitleText = 2131230947;

			public const int BeforeStartNaviFormFragmentWorkWidthBtn = 2131230948;

			public const int BeforeStartNaviFormFragmentWorkWidthCenter = 2131230949;

			public const int BeforeStartNaviFormFragmentWorkWidthEditText = 2131230950;

			public const int BeforeStartNaviFormFragmentWorkWidthImage = 2131230951;

			public const int BeforeStartNaviFormFragmentWorkWidthText = 2131230952;

			public const int beginning = 2131232279;

			public const int beginOnFirstDraw = 2131232278;

			public const int blocking = 2131232280;

			public const int bluetoothdevice1 = 2131232281;

			public const int bluetoothdevice2 = 2131232282;

			public const int bluetoothdevice2underline = 2131232283;

			public const int bluetoothdevice3 = 2131232284;

			public const int bluetoothdevice4 = 2131232285;

			public const int bluetoothenabled1 = 2131232286;

			public const int bluetoothenabled2 = 2131232287;

			public const int bottom = 2131232288;

			public const int BottomCenterPanels = 2131230953;

			public const int BottomNavigationItem1 = 2131230954;

			public const int BottomNavigationItem2 = 2131230955;

			public const int BottomNavigationItem3 = 2131230956;

			public const int BottomNavigationItem4 = 2131230957;

			public const int BottomNavigationItem5 = 2131230958;

			public const int bottomNavigationView = 2131232289;

			public const int BottomSheet = 2131230959;

			public const int BottomSheetDivider = 2131230960;

			public const int BottomSheetHandle = 2131230961;

			public const int BottomSpace = 2131230962;

			public const int BOTTOM_END = 2131230905;

			public const int BOTTOM_START = 2131230906;

			public const int bounce = 2131232290;

			public const int browser_actions_header_text = 2131232291;

			public const int browser_actions_menu_items = 2131232294;

			public const int browser_actions_menu_item_icon = 2131232292;

			public const int browser_actions_menu_item_text = 2131232293;

			public const int browser_actions_menu_view = 2131232295;

			public const int buttonPanel = 2131232296;

			public const int button_scan = 2131232297;

			public const int cache_measures = 2131232298;

			public const int CancelButton = 2131230964;

			public const int cancel_button = 2131232299;

			public const int center = 2131232300;

			public const int CenterLineHorizontal = 2131230965;

			public const int CenterLineHorizontal0 = 2131230966;

			public const int CenterLineHorizontal1 = 2131230967;

			public const int CenterLineHorizontal2 = 2131230968;

			public const int CenterLineHorizontal3 = 2131230969;

			public const int CenterLineHorizontal4 = 2131230970;

			public const int center_horizontal = 2131232301;

			public const int center_vertical = 2131232302;

			public const int chain = 2131232303;

			public const int chains = 2131232304;

			public const int ChangePasswordButton = 2131230971;

			public const int ChangePasswordLayout = 2131230972;

			public const int checkbox = 2131232305;

			public const int @checked = 2131232306;

			public const int chip = 2131232307;

			public const int chip1 = 2131232308;

			public const int chip2 = 2131232309;

			public const int chip3 = 2131232310;

			public const int chip_group = 2131232311;

			public const int chronometer = 2131232312;

			public const int circle_center = 2131232313;

			public const int clear_text = 2131232314;

			public const int clip_horizontal = 2131232315;

			public const int clip_vertical = 2131232316;

			public const int clockwise = 2131232317;

			public const int CoachModeCompleteButton = 2131230973;

			public const int CoachModeFinishButton = 2131230974;

			public const int CoachModeNextButton = 2131230975;

			public const int CoachModeStartButton = 2131230976;

			public const int CoachModeText = 2131230977;

			public const int CoachModeTitleText = 2131230978;

			public const int collapseActionView = 2131232318;

			public const int confirm_button = 2131232319;

			public const int container = 2131232320;

			public const int content = 2131232321;

			public const int contentPanel = 2131232322;

			public const int contiguous = 2131232323;

			public const int coordinator = 2131232324;

			public const int correction1 = 2131232325;

			public const int correction2 = 2131232326;

			public const int correction3 = 2131232327;

			public const int cos = 2131232328;

			public const int counterclockwise = 2131232329;

			public const int CTRL = 2131230963;

			public const int CurrentPasswordEditText = 2131230979;

			public const int custom = 2131232330;

			public const int customPanel = 2131232331;

			public const int CustomProgressDialogCloseButton = 2131230980;

			public const int CustomProgressDialogMessageTextView = 2131230981;

			public const int CustomProgressDialogProgressBar = 2131230982;

			public const int cut = 2131232332;

			public const int dark = 2131232333;

			public const int DashBoardCard = 2131230984;

			public const int DashBoardImgBtn = 2131230985;

			public const int date_picker_actions = 2131232334;

			public const int decelerate = 2131232335;

			public const int decelerateAndComplete = 2131232336;

			public const int decor_content_parent = 2131232337;

			public const int default_activity_button = 2131232338;

			public const int deltaRelative = 2131232339;

			public const int dependency_ordering = 2131232340;

			public const int design_bottom_sheet = 2131232341;

			public const int design_menu_item_action_area = 2131232342;

			public const int design_menu_item_action_area_stub = 2131232343;

			public const int design_menu_item_text = 2131232344;

			public const int design_navigation_view = 2131232345;

			public const int DeviceFragmentCenterTitle = 2131230986;

			public const int DeviceFragmentGToolsDesc = 2131230987;

			public const int DeviceFragmentGToolsIcon = 2131230988;

			public const int DeviceFragmentGToolsIconLarge = 2131230989;

			public const int DeviceFragmentGToolsText = 2131230990;

			public const int DeviceFragmentGToolsText2 = 2131230991;

			public const int DeviceFragmentLayout = 2131230992;

			public const int DeviceFragmentToolbar = 2131230993;

			public const int DFspace = 2131230983;

			public const int dialog_button = 2131232346;

			public const int dimensions = 2131232347;

			public const int direct = 2131232348;

			public const int disableHome = 2131232349;

			public const int disablePostScroll = 2131232350;

			public const int disableScroll = 2131232351;

			public const int disjoint = 2131232352;

			public const int DocDormEmptyImg1 = 2131230994;

			public const int DocDormEmptyImg2 = 2131230995;

			public const int DocDormEmptyImg3 = 2131230996;

			public const int DocFormDetailCommandButtonLayout = 2131230997;

			public const int DocFormEmptyCreateNewFieldButton = 2131230998;

			public const int DocFormEmptyStandardPlanButton = 2131230999;

			public const int DocFormFieldDetailCompassView = 2131231000;

			public const int DocFormFieldDetailCreatePathButton = 2131231001;

			public const int DocFormFieldDetailEditButton = 2131231002;

			public const int DocFormFieldDetailEditText1 = 2131231003;

			public const int DocFormFieldDetailEditText2 = 2131231004;

			public const int DocFormFieldDetailLayout = 2131231005;

			public const int DocFormFieldDetailLoadFromStorageButton = 2131231006;

			public const int DocFormFieldDetailMapView = 2131231007;

			public const int DocFormFieldDetailTextView1 = 2131231008;

			public const int DocFormFieldDetailTextView2 = 2131231009;

			public const int DocFormFieldDetailUnloadFromStorageButton = 2131231010;

			public const int DocFormFrgFieldEmptyStateImage1 = 2131231011;

			public const int DocFormFrgFieldEmptyStateImage2 = 2131231012;

			public const int DocFormFrgFieldEmptyStateImage3 = 2131231013;

			public const int DocFormFrgFieldListItemText1 = 2131231014;

			public const int DocFormFrgFieldListItemText2 = 2131231015;

			public const int DocFormFrgFieldListItemText3 = 2131231016;

			public const int DocFormFrgFieldListItemText4 = 2131231017;

			public const int DocFormFrgFieldListItemText5 = 2131231018;

			public const int DocFormFrgFieldListItemThumbnail = 2131231019;

			public const int DocFormFrgFieldListRecyclerView = 2131231020;

			public const int DocFormFrgGridPointsListItemText1 = 2131231021;

			public const int DocFormFrgGridPointsListItemText2 = 2131231022;

			public const int DocFormFrgGridPointsListItemText3 = 2131231023;

			public const int DocFormFrgGridPointsListItemText4 = 2131231024;

			public const int DocFormFrgGridPointsListItemText5 = 2131231025;

			public const int DocFormFrgGridPointsListItemText6 = 2131231026;

			public const int DocFormFrgGridPointsListItemThumbnail = 2131231027;

			public const int DocFormFrgGridPointsListRecyclerView = 2131231028;

			public const int DocFormFrgRefLineListItemText1 = 2131231029;

			public const int DocFormFrgRefLineListItemText2 = 2131231030;

			public const int DocFormFrgRefLineListItemText3 = 2131231031;

			public const int DocFormFrgRefLineListItemText4 = 2131231032;

			public const int DocFormFrgRefLineListItemText5 = 2131231033;

			public const int DocFormFrgRefLineListItemText6 = 2131231034;

			public const int DocFormFrgRefLineListItemThumbnail = 2131231035;

			public const int DocFormFrgRefLineListRecyclerView = 2131231036;

			public const int DocFormFrgTaskRecordListItemText1 = 2131231037;

			public const int DocFormFrgTaskRecordListItemText2 = 2131231038;

			public const int DocFormFrgTaskRecordListItemText3 = 2131231039;

			public const int DocFormFrgTaskRecordListItemText4 = 2131231040;

			public const int DocFormFrgTaskRecordListItemText5 = 2131231041;

			public const int DocFormFrgTaskRecordListItemText6 = 2131231042;

			public const int DocFormFrgTaskRecordListItemThumbnail = 2131231043;

			public const int DocFormFrgTaskRecordListRecyclerView = 2131231044;

			public const int DocFormGridPointsDetailAttributeListView = 2131231045;

			public const int DocFormGridPointsDetailEditText1 = 2131231046;

			public const int DocFormGridPointsDetailEditText2 = 2131231047;

			public const int DocFormGridPointsDetailExportButton = 2131231048;

			public const int DocFormGridPointsDetailLoadFromStorageButton = 2131231049;

			public const int DocFormGridPointsDetailUnloadFromStorageButton = 2131231050;

			public const int DocFormLayout = 2131231051;

			public const int DocFormListViewPagerAppBar = 2131231052;

			public const int DocFormListViewPagerLayout = 2131231053;

			public const int DocFormListViewPagerTabs = 2131231054;

			public const int DocFormListViewPagerToolbar = 2131231055;

			public const int DocFormListViewPagerViewPager = 2131231056;

			public const int DocFormMenuItemGoToGuidance = 2131231057;

			public const int DocFormNavHeaderUserIconImageView = 2131231058;

			public const int DocFormNavSwitchCompat = 2131231059;

			public const int DocFormNavView = 2131231060;

			public const int DocFormRefLineDetailCommandButtonLayout = 2131231061;

			public const int DocFormRefLineDetailEditText1 = 2131231062;

			public const int DocFormRefLineDetailEditText2 = 2131231063;

			public const int DocFormRefLineDetailLoadFromStorageButton = 2131231064;

			public const int DocFormRefLineDetailSetRefLineButton = 2131231065;

			public const int DocFormRefLineDetailUnloadFromStorageButton = 2131231066;

			public const int DocFormSTDdesc = 2131231067;

			public const int DocFormTaskRecordDetailApplyLastTaskButton = 2131231068;

			public const int DocFormTaskRecordDetailAttributeListView = 2131231069;

			public const int DocFormTaskRecordDetailEditText1 = 2131231070;

			public const int DocFormTaskRecordDetailEditText2 = 2131231071;

			public const int DocFormTaskRecordDetailExportButton = 2131231072;

			public const int DocFormTaskRecordDetailLoadFromStorageButton = 2131231073;

			public const int DocFormTaskRecordDetailUnloadFromStorageButton = 2131231074;

			public const int DocFromNaviHeaderConnectAccountLine1 = 2131231075;

			public const int DocFromNaviHeaderConnectAccountLine2 = 2131231076;

			public const int DocFromNaviHeaderConnectAccountLineEmail = 2131231077;

			public const int dragDown = 2131232353;

			public const int dragEnd = 2131232354;

			public const int dragLeft = 2131232355;

			public const int dragRight = 2131232356;

			public const int dragStart = 2131232357;

			public const int dragUp = 2131232358;

			public const int dropdown_menu = 2131232359;

			public const int easeIn = 2131232360;

			public const int easeInOut = 2131232361;

			public const int easeOut = 2131232362;

			public const int edit_query = 2131232363;

			public const int elastic = 2131232364;

			public const int EmailEditText = 2131231078;

			public const int EncourageAppRating = 2131231079;

			public const int EncourageAppRatingActivityToolbar = 2131231080;

			public const int EncourageAppRatingButton = 2131231081;

			public const int EncourageAppRatingCenterLine = 2131231082;

			public const int EncourageAppRatingGoToZdButton = 2131231083;

			public const int EncourageAppRatingLayout = 2131231084;

			public const int EncourageAppRatingStars = 2131231085;

			public const int EncourageAppRatingText1 = 2131231086;

			public const int EncourageAppRatingText2 = 2131231087;

			public const int end = 2131232365;

			public const int endToStart = 2131232366;

			public const int enterAlways = 2131232367;

			public const int enterAlwaysCollapsed = 2131232368;

			public const int exitUntilCollapsed = 2131232369;

			public const int expanded_menu = 2131232371;

			public const int expand_activities_button = 2131232370;

			public const int fade = 2131232372;

			public const int FieldfDetailInfoLayout = 2131231102;

			public const int fill = 2131232373;

			public const int filled = 2131232376;

			public const int fill_horizontal = 2131232374;

			public const int fill_vertical = 2131232375;

			public const int FirstTimeBonusDuration = 2131231103;

			public const int FirstTimeBonusFragmentLayout = 2131231104;

			public const int FirstTimeBonusTitle = 2131231105;

			public const int fitToContents = 2131232377;

			public const int @fixed = 2131232378;

			public const int flip = 2131232379;

			public const int floating = 2131232380;

			public const int forever = 2131232381;

			public const int ForTheFirstTimeUserCard = 2131231106;

			public const int ForTheFirstTimeUserImgBtn = 2131231107;

			public const int ForTheFirstTimeUserOverFlow = 2131231108;

			public const int ForYourInformationCard = 2131231109;

			public const int FragmentContainer = 2131231110;

			public const int fragment_container_view_tag = 2131232382;

			public const int FUNCTION = 2131231088;

			public const int FYI_Description = 2131231089;

			public const int FYI_Description_Field = 2131231090;

			public const int FYI_Description_FieldCount = 2131231091;

			public const int FYI_Description_Refline = 2131231092;

			public const int FYI_Description_ReflineCount = 2131231093;

			public const int FYI_Description_TaskRecord = 2131231094;

			public const int FYI_Description_TaskRecordCount = 2131231095;

			public const int FYI_Divider = 2131231096;

			public const int FYI_OverFlow = 2131231097;

			public const int FYI_ProgressBar = 2131231098;

			public const int FYI_ProgressText = 2131231099;

			public const int FYI_Text = 2131231100;

			public const int FYI_Title = 2131231101;

			public const int GeneralSettingsLeftBlank = 2131231113;

			public const int GeneralSettingsTopBlank = 2131231114;

			public const int GetStartedFragmentDescription = 2131231115;

			public const int GetStartedFragmentLayout = 2131231116;

			public const int GetStartedFragmentTitleText = 2131231117;

			public const int ghost_view = 2131232383;

			public const int ghost_view_holder = 2131232384;

			public const int GnssStatsDetailLayout = 2131231118;

			public const int gone = 2131232385;

			public const int GoToGooglePlayStoreButton = 2131231119;

			public const int gpssourse1 = 2131232386;

			public const int gpssourse2 = 2131232387;

			public const int gpssourse2underline = 2131232388;

			public const int gpssourse3 = 2131232389;

			public const int gpsstatus1 = 2131232390;

			public const int gpsstatus2 = 2131232391;

			public const int gpsstatus3 = 2131232392;

			public const int graph = 2131232393;

			public const int graph_wrap = 2131232394;

			public const int GridPointsDetailCommandButtonLayout = 2131231120;

			public const int GridPointsDetailCompassView = 2131231121;

			public const int GridPointsDetailInfoTrayView = 2131231122;

			public const int GridPointsDetailLayout = 2131231123;

			public const int GridPointsDetailMapView = 2131231124;

			public const int GridPointsDetailText1 = 2131231125;

			public const int GridPointsDetailText2 = 2131231126;

			public const int GridPointsDetailText3 = 2131231127;

			public const int GridPointsDetailText4 = 2131231128;

			public const int GridPointsDetailText5 = 2131231129;

			public const int grouping = 2131232396;

			public const int groups = 2131232397;

			public const int group_divider = 2131232395;

			public const int GToolsInstalledRL = 2131231111;

			public const int GToolsNotInstalledRL = 2131231112;

			public const int GuidanceFormAd = 2131231130;

			public const int GuidanceFormAdditionalInfoView = 2131231131;

			public const int GuidanceFormButton0 = 2131231132;

			public const int GuidanceFormButton1 = 2131231133;

			public const int GuidanceFormButton10 = 2131231134;

			public const int GuidanceFormButton11 = 2131231135;

			public const int GuidanceFormButton12 = 2131231136;

			public const int GuidanceFormButton13 = 2131231137;

			public const int GuidanceFormButton2 = 2131231138;

			public const int GuidanceFormButton3 = 2131231139;

			public const int GuidanceFormButton4 = 2131231140;

			public const int GuidanceFormButton5 = 2131231141;

			public const int GuidanceFormButton6 = 2131231142;

			public const int GuidanceFormButton7 = 2131231143;

			public const int GuidanceFormButton8 = 2131231144;

			public const int GuidanceFormButton9 = 2131231145;

			public const int GuidanceFormGuideLine = 2131231146;

			public const int GuidanceFormHeadingParticleFilterView = 2131231147;

			public const int GuidanceFormInfoTrayView = 2131231148;

			public const int GuidanceFormLayout = 2131231149;

			public const int GuidanceFormMapView = 2131231150;

			public const int GuidanceFormSectionGuidanceView = 2131231151;

			public const int guideline = 2131232398;

			public const int hdop1 = 2131232399;

			public const int hdop2 = 2131232400;

			public const int header_title = 2131232401;

			public const int HelpDialogButtonTitle = 2131231152;

			public const int HelpDialogCenter = 2131231153;

			public const int HelpDialogFooterSpace = 2131231154;

			public const int HelpDialogLayout = 2131231155;

			public const int HelpDialogLeftImg1 = 2131231156;

			public const int HelpDialogLeftImg2 = 2131231157;

			public const int HelpDialogLeftImg3 = 2131231158;

			public const int HelpDialogLeftImg4 = 2131231159;

			public const int HelpDialogLeftImg5 = 2131231160;

			public const int HelpDialogLeftImg6 = 2131231161;

			public const int HelpDialogLeftImg7 = 2131231162;

			public const int HelpDialogLeftImg8 = 2131231163;

			public const int HelpDialogLeftText1 = 2131231164;

			public const int HelpDialogLeftText2 = 2131231165;

			public const int HelpDialogLeftText3 = 2131231166;

			public const int HelpDialogLeftText4 = 2131231167;

			public const int HelpDialogLeftText5 = 2131231168;

			public const int HelpDialogLeftText6 = 2131231169;

			public const int HelpDialogLeftText7 = 2131231170;

			public const int HelpDialogLeftText8 = 2131231171;

			public const int HelpDialogRefImg1 = 2131231172;

			public const int HelpDialogRefImg2 = 2131231173;

			public const int HelpDialogRefImg3 = 2131231174;

			public const int HelpDialogRefImg4 = 2131231175;

			public const int HelpDialogRefLineTitle = 2131231176;

			public const int HelpDialogRefText1 = 2131231177;

			public const int HelpDialogRefText2 = 2131231178;

			public const int HelpDialogRefText3 = 2131231179;

			public const int HelpDialogRefText4 = 2131231180;

			public const int HelpDialogRightImg1 = 2131231181;

			public const int HelpDialogRightImg2 = 2131231182;

			public const int HelpDialogRightImg3 = 2131231183;

			public const int HelpDialogRightImg4 = 2131231184;

			public const int HelpDialogRightImg5 = 2131231185;

			public const int HelpDialogRightImg6 = 2131231186;

			public const int HelpDialogRightImg7 = 2131231187;

			public const int HelpDialogRightText1 = 2131231188;

			public const int HelpDialogRightText2 = 2131231189;

			public const int HelpDialogRightText3 = 2131231190;

			public const int HelpDialogRightText4 = 2131231191;

			public const int HelpDialogRightText5 = 2131231192;

			public const int HelpDialogRightText6 = 2131231193;

			public const int HelpDialogRightText7 = 2131231194;

			public const int HelpDialogSpace = 2131231195;

			public const int HelpDialogSpace2 = 2131231196;

			public const int hideable = 2131232402;

			public const int home = 2131232403;

			public const int HomeActivityLayout = 2131231197;

			public const int homeAsUp = 2131232404;

			public const int HomeFragmentButton = 2131231198;

			public const int HomeFragmentFreeTrialBar = 2131231199;

			public const int HomeFragmentLayout = 2131231200;

			public const int HomeFragmentOfflineBar = 2131231201;

			public const int HomeFragmentProgressBar = 2131231202;

			public const int HomeFragmentStartUpStatusBar = 2131231203;

			public const int HomeFragmentStartUpStatusBarClose = 2131231204;

			public const int HomeFragmentStartUpStatusBarCloseRippleView = 2131231205;

			public const int HomeFragmentStartUpStatusBarRL = 2131231206;

			public const int HomeFragmentToolbar = 2131231207;

			public const int honorRequest = 2131232405;

			public const int HowToAndHelpClose = 2131231208;

			public const int hybrid = 2131232406;

			public const int icon = 2131232407;

			public const int icon_group = 2131232408;

			public const int icon_only = 2131232409;

			public const int ifRoom = 2131232410;

			public const int ignore = 2131232411;

			public const int ignoreRequest = 2131232412;

			public const int image = 2131232413;

			public const int ImplementSettingDetailViewCaption = 2131231209;

			public const int ImplementSettingDetailViewGuidanceInterval = 2131231210;

			public const int ImplementSettingDetailViewGuidanceIntervalTitle = 2131231211;

			public const int ImplementSettingDetailViewIcon = 2131231212;

			public const int ImplementSettingDetailViewName = 2131231213;

			public const int ImplementSettingDetailViewSlash = 2131231214;

			public const int ImplementSettingDetailViewWidthAndInterval = 2131231215;

			public const int ImplementSettingDetailViewWorkWidth = 2131231216;

			public const int ImplementSettingDetailViewWorkWidthTitle = 2131231217;

			public const int ImplementSettingDialogAppBarLayout = 2131231218;

			public const int ImplementSettingDialogCaptionEditText = 2131231219;

			public const int ImplementSettingDialogCaptionEditTextLayout = 2131231220;

			public const int ImplementSettingDialogCenter = 2131231221;

			public const int ImplementSettingDialogCoordinatorLayout = 2131231222;

			public const int ImplementSettingDialogGuidanceIntervalG = 2131231223;

			public const int ImplementSettingDialogGuidanceIntervalSpace = 2131231224;

			public const int ImplementSettingDialogGuidanceIntervalSpace2 = 2131231225;

			public const int ImplementSettingDialogGuidanceIntervalSpace3 = 2131231226;

			public const int ImplementSettingDialogGuidanceIntervalSpace4 = 2131231227;

			public const int ImplementSettingDialogGuidanceIntervalTitle = 2131231228;

			public const int ImplementSettingDialogGuidanceIntervalValue = 2131231229;

			public const int ImplementSettingDialogGuidanceWorkWidthImage = 2131231230;

			public const int ImplementSettingDialogImplementName = 2131231231;

			public const int ImplementSettingDialogLayout = 2131231232;

			public const int ImplementSettingDialogNameEditText = 2131231233;

			public const int ImplementSettingDialogNameEditTextLayout = 2131231234;

			public const int ImplementSettingDialogNumOfSectionsTitle = 2131231235;

			public const int ImplementSettingDialogNumOfSectionsValue = 2131231236;

			public const int ImplementSettingDialogNumOfSectionsValueLayout = 2131231237;

			public const int ImplementSettingDialogRecyclerView = 2131231238;

			public const int ImplementSettingDialogRightCenter = 2131231239;

			public const int ImplementSettingDialogSectionInfoLayout = 2131231240;

			public const int ImplementSettingDialogSectionNumber = 2131231241;

			public const int ImplementSettingDialogSectionWidth = 2131231242;

			public const int ImplementSettingDialogSectionWidthList = 2131231243;

			public const int ImplementSettingDialogSectionWidthRecyclerView = 2131231244;

			public const int ImplementSettingDialogSpace = 2131231245;

			public const int ImplementSettingDialogToolbar = 2131231246;

			public const int ImplementSettingDialogUseSectionGuidance = 2131231247;

			public const int ImplementSettingDialogWorkWidthAndGuidanceInterval = 2131231248;

			public const int ImplementSettingDialogWorkWidthTitle = 2131231249;

			public const int ImplementSettingDialogWorkWidthValueW = 2131231250;

			public const int ImplementSettingDialogWorkWidthW = 2131231251;

			public const int ImportFileActivity = 2131231252;

			public const int ImportFileActivityLayout = 2131231253;

			public const int ImportFileActivityProgressBar = 2131231254;

			public const int ImportFileActivityToolbar = 2131231255;

			public const int ImportFileBtn1 = 2131231256;

			public const int ImportFileBtn2 = 2131231257;

			public const int info = 2131232414;

			public const int internalgpsactive1 = 2131232415;

			public const int internalgpsactive2 = 2131232416;

			public const int internalgpsenabled1 = 2131232417;

			public const int internalgpsenabled2 = 2131232418;

			public const int internetConnectivity1 = 2131232419;

			public const int internetConnectivity2 = 2131232420;

			public const int IntroDuctionAgriBusAutoSteer = 2131231258;

			public const int IntroDuctionAgriBusAutoSteerImgBtn = 2131231259;

			public const int IntroDuctionAgriBusDevice = 2131231260;

			public const int IntroDuctionAgriBusDeviceImgBtn = 2131231261;

			public const int invisible = 2131232421;

			public const int inward = 2131232422;

			public const int italic = 2131232423;

			public const int item_touch_helper_previous_elevation = 2131232424;

			public const int jumpToEnd = 2131232425;

			public const int jumpToStart = 2131232426;

			public const int labeled = 2131232427;

			public const int LaunchGtools = 2131231262;

			public const int layout = 2131232428;

			public const int left = 2131232429;

			public const int leftToRight = 2131232430;

			public const int light = 2131232431;

			public const int line1 = 2131232432;

			public const int line3 = 2131232433;

			public const int LineAcountCard = 2131231263;

			public const int linear = 2131232434;

			public const int linearLayout1 = 2131232435;

			public const int LineCardImgBtn = 2131231264;

			public const int listMode = 2131232436;

			public const int list_item = 2131232437;

			public const int MainLayout = 2131231266;

			public const int MainLayoutAccStateView = 2131231267;

			public const int MainLayoutAreaView = 2131231268;

			public const int MainLayoutAreaViewUnit = 2131231269;

			public const int MainLayoutAutoSteerConnectedView = 2131231270;

			public const int MainLayoutButton0 = 2131231271;

			public const int MainLayoutButton1 = 2131231272;

			public const int MainLayoutButton2 = 2131231273;

			public const int MainLayoutButton3 = 2131231274;

			public const int MainLayoutButton4 = 2131231275;

			public const int MainLayoutCoachModeView = 2131231276;

			public const int MainLayoutCompassView = 2131231277;

			public const int MainLayoutDistanceView = 2131231278;

			public const int MainLayoutDistanceViewUnit = 2131231279;

			public const int MainLayoutFieldRegistrationModeView = 2131231280;

			public const int MainLayoutGnssStateView = 2131231281;

			public const int MainLayoutInfoTrayBar = 2131231282;

			public const int MainLayoutInfoTrayLayout = 2131231283;

			public const int MainLayoutInfoTrayNext = 2131231284;

			public const int MainLayoutInfoTrayPrev = 2131231285;

			public const int MainLayoutInfoTrayTitle = 2131231286;

			public const int MainLayoutInfoTrayUnit = 2131231287;

			public const int MainLayoutInfoTrayValue = 2131231288;

			public const int MainLayoutLeftButtonArea = 2131231289;

			public const int MainLayoutLightBarView = 2131231290;

			public const int MainLayoutNaviFormControls = 2131231291;

			public const int MainLayoutOdometerLayout = 2131231292;

			public const int MainLayoutOdometerTitle = 2131231293;

			public const int MainLayoutSatsStateView = 2131231294;

			public const int MainLayoutSpeedDecimalPart = 2131231295;

			public const int MainLayoutSpeedIntegerPart = 2131231296;

			public const int MainLayoutSpeedUnit = 2131231297;

			public const int MainLayoutStatusLayout = 2131231298;

			public const int MainLayoutStatusTapArea = 2131231299;

			public const int MainLayoutStatusView = 2131231300;

			public const int MainLayoutTriangleMarker = 2131231301;

			public const int MapEditButtonDeleteArea = 2131231302;

			public const int MapEditButtonEditCancel = 2131231303;

			public const int MapEditButtonEditCommit = 2131231304;

			public const int MapEditButtonPointCommit = 2131231305;

			public const int MapEditButtonPointDelete = 2131231306;

			public const int MapEditCenterVertical = 2131231307;

			public const int MapEditEditName = 2131231308;

			public const int MapEditFab1_AddField = 2131231309;

			public const int MapEditFab2_AddPin = 2131231310;

			public const int MapEditFab3_CurrentPosition = 2131231311;

			public const int MapEditFab4_MapStyle = 2131231312;

			public const int MapEditFieldListItemCreatePathButton = 2131231313;

			public const int MapEditFieldListItemEditButton = 2131231314;

			public const int MapEditFieldListItemPencil = 2131231315;

			public const int MapEditFieldListItemTextAreaSize = 2131231316;

			public const int MapEditFieldListItemTextName = 2131231317;

			public const int MapEditFragmentContainer = 2131231318;

			public const int MapEditFragmentEmptyCreateNewFieldButton = 2131231319;

			public const int MapEditFragmentEmptyImg = 2131231320;

			public const int MapEditFragmentFieldEmptyStateImage = 2131231321;

			public const int MapEditGroupEditBar = 2131231322;

			public const int MapEditGroupEditPanel = 2131231323;

			public const int MapEditGroupEditPanelMoveMode = 2131231324;

			public const int MapEditGroupEditPanelMoveModeBack = 2131231325;

			public const int MapEditGroupEditPanelMoveModePin = 2131231326;

			public const int MapEditGroupEditPanelMoveModeText = 2131231327;

			public const int MapEditGroupListBar = 2131231328;

			public const int MapEditMapview = 2131231329;

			public const int MapEditRecyclerArea = 2131231330;

			public const int MapEditTextAreaSize = 2131231331;

			public const int MapFragmentToolbar = 2131231332;

			public const int masked = 2131232438;

			public const int material_clock_display = 2131232439;

			public const int material_clock_face = 2131232440;

			public const int material_clock_hand = 2131232441;

			public const int material_clock_period_am_button = 2131232442;

			public const int material_clock_period_pm_button = 2131232443;

			public const int material_clock_period_toggle = 2131232444;

			public const int material_hour_text_input = 2131232445;

			public const int material_hour_tv = 2131232446;

			public const int material_label = 2131232447;

			public const int material_minute_text_input = 2131232448;

			public const int material_minute_tv = 2131232449;

			public const int material_textinput_timepicker = 2131232450;

			public const int material_timepicker_cancel_button = 2131232451;

			public const int material_timepicker_container = 2131232452;

			public const int material_timepicker_edit_text = 2131232453;

			public const int material_timepicker_mode_button = 2131232454;

			public const int material_timepicker_ok_button = 2131232455;

			public const int material_timepicker_view = 2131232456;

			public const int material_value_index = 2131232457;

			public const int menu_clearselection = 2131232458;

			public const int menu_delete = 2131232459;

			public const int menu_merge = 2131232460;

			public const int menu_operationTypeCropProtection = 2131232461;

			public const int menu_operationTypeFertilizing = 2131232462;

			public const int menu_operationTypeHarvesting = 2131232463;

			public const int menu_operationTypeOther = 2131232464;

			public const int menu_operationTypePlanting = 2131232465;

			public const int menu_operationTypeSowing = 2131232466;

			public const int menu_operationTypeTilling = 2131232467;

			public const int menu_organizereflines = 2131232468;

			public const int menu_organizetaskrecords = 2131232469;

			public const int menu_selectall = 2131232470;

			public const int message = 2131232471;

			public const int META = 2131231265;

			public const int middle = 2131232472;

			public const int mini = 2131232473;

			public const int month_grid = 2131232474;

			public const int month_navigation_bar = 2131232475;

			public const int month_navigation_fragment_toggle = 2131232476;

			public const int month_navigation_next = 2131232477;

			public const int month_navigation_previous = 2131232478;

			public const int month_title = 2131232479;

			public const int motion_base = 2131232480;

			public const int mountpoint1 = 2131232481;

			public const int mountpoint2 = 2131232482;

			public const int mountpoint3 = 2131232483;

			public const int mtrl_anchor_parent = 2131232484;

			public const int mtrl_calendar_days_of_week = 2131232486;

			public const int mtrl_calendar_day_selector_frame = 2131232485;

			public const int mtrl_calendar_frame = 2131232487;

			public const int mtrl_calendar_main_pane = 2131232488;

			public const int mtrl_calendar_months = 2131232489;

			public const int mtrl_calendar_selection_frame = 2131232490;

			public const int mtrl_calendar_text_input_frame = 2131232491;

			public const int mtrl_calendar_year_selector_frame = 2131232492;

			public const int mtrl_card_checked_layer_id = 2131232493;

			public const int mtrl_child_content_container = 2131232494;

			public const int mtrl_internal_children_alpha_tag = 2131232495;

			public const int mtrl_motion_snapshot_view = 2131232496;

			public const int mtrl_picker_fullscreen = 2131232497;

			public const int mtrl_picker_header = 2131232498;

			public const int mtrl_picker_header_selection_text = 2131232499;

			public const int mtrl_picker_header_title_and_selection = 2131232500;

			public const int mtrl_picker_header_toggle = 2131232501;

			public const int mtrl_picker_text_input_date = 2131232502;

			public const int mtrl_picker_text_input_range_end = 2131232503;

			public const int mtrl_picker_text_input_range_start = 2131232504;

			public const int mtrl_picker_title_text = 2131232505;

			public const int mtrl_view_tag_bottom_padding = 2131232506;

			public const int multiply = 2131232507;

			public const int NameEditText = 2131231334;

			public const int NaviFormLayout = 2131231335;

			public const int navigation_bar_item_icon_view = 2131232508;

			public const int navigation_bar_item_labels_group = 2131232509;

			public const int navigation_bar_item_large_label_view = 2131232510;

			public const int navigation_bar_item_small_label_view = 2131232511;

			public const int navigation_header_container = 2131232512;

			public const int never = 2131232513;

			public const int NewPasswordEditText = 2131231336;

			public const int new_devices = 2131232514;

			public const int none = 2131232516;

			public const int normal = 2131232517;

			public const int noScroll = 2131232515;

			public const int Notices = 2131231337;

			public const int notification_background = 2131232518;

			public const int notification_main_column = 2131232519;

			public const int notification_main_column_container = 2131232520;

			public const int NO_DEBUG = 2131231333;

			public const int NumberPickerDecimalPoint = 2131231338;

			public const int NumberPickerFloatValue1 = 2131231339;

			public const int NumberPickerFloatValue2 = 2131231340;

			public const int NumberPickerFloatValue3 = 2131231341;

			public const int NumberPickerFloatValue4 = 2131231342;

			public const int NumberPickerIntValue = 2131231343;

			public const int NumberPickerSignValue = 2131231344;

			public const int NumberPickerUnit = 2131231345;

			public const int NumericalEditTextBody = 2131231346;

			public const int numofsats1 = 2131232521;

			public const int numofsats2 = 2131232522;

			public const int off = 2131232523;

			public const int OKButton = 2131231347;

			public const int on = 2131232524;

			public const int OpenGtoolsPlayStore = 2131231348;

			public const int outline = 2131232525;

			public const int outward = 2131232526;

			public const int packed = 2131232527;

			public const int paired_devices = 2131232528;

			public const int parallax = 2131232529;

			public const int parent = 2131232530;

			public const int parentPanel = 2131232531;

			public const int parentRelative = 2131232532;

			public const int parent_matrix = 2131232533;

			public const int PasswordEditText = 2131231349;

			public const int password_toggle = 2131232534;

			public const int path = 2131232535;

			public const int pathRelative = 2131232536;

			public const int peekHeight = 2131232537;

			public const int percent = 2131232538;

			public const int pin = 2131232539;

			public const int position = 2131232540;

			public const int postLayout = 2131232541;

			public const int ProgressBar = 2131231350;

			public const int progress_circular = 2131232542;

			public const int progress_horizontal = 2131232543;

			public const int QuitStandardPlanDescriptionTextView = 2131231351;

			public const int QuitStandardPlanDialogLayout = 2131231352;

			public const int radio = 2131232544;

			public const int ratio = 2131232545;

			public const int rectangles = 2131232546;

			public const int RefLineAssistantDialogCenter = 2131231353;

			public const int RefLineAssistantDialogMapView = 2131231354;

			public const int RefLineAssistantDialogMessageText1 = 2131231355;

			public const int RefLineAssistantDialogMessageText2 = 2131231356;

			public const int RefLineDetailCompassView = 2131231357;

			public const int RefLineDetailLayout = 2131231358;

			public const int RefLineDetailMapView = 2131231359;

			public const int RefLineDetailText1 = 2131231360;

			public const int RefLineDetailText2 = 2131231361;

			public const int RefLineDetailText3 = 2131231362;

			public const int RefLineDetailText4 = 2131231363;

			public const int RefLineDetailText5 = 2131231364;

			public const int RefLineListDetailViewApplied = 2131231365;

			public const int RefLineListDetailViewCaption = 2131231366;

			public const int RefLineListDetailViewDate = 2131231367;

			public const int RefLineListDetailViewDirection = 2131231368;

			public const int RefLineListDetailViewDirectionTitle = 2131231369;

			public const int RefLineListDetailViewDirectionUnit = 2131231370;

			public const int RefLineListDetailViewField = 2131231371;

			public const int RefLineListDetailViewGuidanceInterval = 2131231372;

			public const int RefLineListDetailViewGuidanceIntervalTitle = 2131231373;

			public const int RefLineListDetailViewGuidanceIntervalUnit = 2131231374;

			public const int RefLineListDetailViewIcon = 2131231375;

			public const int RefLineListDetailViewLength = 2131231376;

			public const int RefLineListDetailViewLengthTitle = 2131231377;

			public const int RefLineListDetailViewLengthUnit = 2131231378;

			public const int RefLineListDetailViewName = 2131231379;

			public const int RefLineListDetailViewNameDammy = 2131231380;

			public const int RefLineListDetailViewSlash1 = 2131231381;

			public const int RefLineListDetailViewSlash2 = 2131231382;

			public const int RefLineListDetailViewSlash3 = 2131231383;

			public const int RefLineListDetailViewType = 2131231384;

			public const int RefLineListDialogAboutStandardPlanButton = 2131231385;

			public const int RefLineListDialogAppBarLayout = 2131231386;

			public const int RefLineListDialogApplyRefLine = 2131231387;

			public const int RefLineListDialogCenter = 2131231388;

			public const int RefLineListDialogCoordinatorLayout = 2131231389;

			public const int RefLineListDialogEmptyImage = 2131231390;

			public const int RefLineListDialogEmptyText = 2131231391;

			public const int RefLineListDialogGnssStatus = 2131231392;

			public const int RefLineListDialogLayout = 2131231393;

			public const int RefLineListDialogMapview = 2131231394;

			public const int RefLineListDialogNotSetRefLine = 2131231395;

			public const int RefLineListDialogRecyclerView = 2131231396;

			public const int RefLineListDialogSpace = 2131231398;

			public const int RefLineListDialogSTDdesc = 2131231397;

			public const int RefLineListDialogToolbar = 2131231399;

			public const int RefLineListDialogUnsetRefLine = 2131231400;

			public const int RefLineSettingDialogAppBarLayout = 2131231401;

			public const int RefLineSettingDialogApplyAutomaticDesc = 2131231402;

			public const int RefLineSettingDialogApplyAutomaticImage = 2131231403;

			public const int RefLineSettingDialogApplyAutomaticLatest = 2131231404;

			public const int RefLineSettingDialogApplyAutomaticLayout = 2131231405;

			public const int RefLineSettingDialogApplyAutomaticNeedPurchaseText = 2131231406;

			public const int RefLineSettingDialogApplyAutomaticNone = 2131231407;

			public const int RefLineSettingDialogApplyAutomaticRadioGroup = 2131231408;

			public const int RefLineSettingDialogApplyAutomaticTitle = 2131231409;

			public const int RefLineSettingDialogApplyRefLine = 2131231410;

			public const int RefLineSettingDialogCenter = 2131231411;

			public const int RefLineSettingDialogCoordinatorLayout = 2131231412;

			public const int RefLineSettingDialogDefaultRefLineColorBlack = 2131231413;

			public const int RefLineSettingDialogDefaultRefLineColorBlackWhite = 2131231414;

			public const int RefLineSettingDialogDefaultRefLineColorRed = 2131231415;

			public const int RefLineSettingDialogDefaultRefLineColorRedBlue = 2131231416;

			public const int RefLineSettingDialogDefaultRefLineTypeCurved = 2131231417;

			public const int RefLineSettingDialogDefaultRefLineTypeImage = 2131231418;

			public const int RefLineSettingDialogDefaultRefLineTypeLayout = 2131231419;

			public const int RefLineSettingDialogDefaultRefLineTypeNeedPurchaseText = 2131231420;

			public const int RefLineSettingDialogDefaultRefLineTypeRadioGroup = 2131231421;

			public const int RefLineSettingDialogDefaultRefLineTypeStraight = 2131231422;

			public const int RefLineSettingDialogDefaultRefLineTypeTitle = 2131231423;

			public const int RefLineSettingDialogGnssStatus = 2131231424;

			public const int RefLineSettingDialogLayout = 2131231425;

			public const int RefLineSettingDialogMapview = 2131231426;

			public const int RefLineSettingDialogNotSetRefLine = 2131231427;

			public const int RefLineSettingDialogRefDirectionCheckBox = 2131231428;

			public const int RefLineSettingDialogRefDirectionDesc = 2131231429;

			public const int RefLineSettingDialogRefDirectionImage = 2131231430;

			public const int RefLineSettingDialogRefDirectionLatLonLayout = 2131231431;

			public const int RefLineSettingDialogRefDirectionLatTitle = 2131231432;

			public const int RefLineSettingDialogRefDirectionLatValue = 2131231433;

			public const int RefLineSettingDialogRefDirectionLayout = 2131231434;

			public const int RefLineSettingDialogRefDirectionLonTitle = 2131231435;

			public const int RefLineSettingDialogRefDirectionLonValue = 2131231436;

			public const int RefLineSettingDialogRefDirectionTitle = 2131231437;

			public const int RefLineSettingDialogRefDirectionValue = 2131231438;

			public const int RefLineSettingDialogRefLineColorImage = 2131231439;

			public const int RefLineSettingDialogRefLineColorLayout = 2131231440;

			public const int RefLineSettingDialogRefLineColorRadioGroup = 2131231441;

			public const int RefLineSettingDialogRefLineColorTitle = 2131231442;

			public const int RefLineSettingDialogSpace = 2131231443;

			public const int RefLineSettingDialogStraightAheadMarkerDesc = 2131231444;

			public const int RefLineSettingDialogStraightAheadMarkerImage = 2131231445;

			public const int RefLineSettingDialogStraightAheadMarkerLayout = 2131231446;

			public const int RefLineSettingDialogStraightAheadMarkerNeedPurchaseText = 2131231447;

			public const int RefLineSettingDialogStraightAheadMarkerNone = 2131231448;

			public const int RefLineSettingDialogStraightAheadMarkerRadioGroup = 2131231449;

			public const int RefLineSettingDialogStraightAheadMarkerStroke = 2131231450;

			public const int RefLineSettingDialogStraightAheadMarkerTitle = 2131231451;

			public const int RefLineSettingDialogStraightAheadMarkerTriangle = 2131231452;

			public const int RefLineSettingDialogToolbar = 2131231453;

			public const int RefLineSettingDialogUnsetRefLine = 2131231454;

			public const int RefLineSettingDialogWgs84Image = 2131231455;

			public const int RefLineSettingDialogWgs84Layout = 2131231456;

			public const int RefLineSettingDialogWgs84Off = 2131231457;

			public const int RefLineSettingDialogWgs84On = 2131231458;

			public const int RefLineSettingDialogWgs84RadioGroup = 2131231459;

			public const int RefLineSettingDialogWgs84Title = 2131231460;

			public const int RefLineStatusRL = 2131231461;

			public const int RefLineStatus_DirectionTitle = 2131231462;

			public const int RefLineStatus_DirectionUnit = 2131231463;

			public const int RefLineStatus_DirectionVal = 2131231464;

			public const int RefLineStatus_GuidanceIntervalTitle = 2131231465;

			public const int RefLineStatus_GuidanceIntervalUnit = 2131231466;

			public const int RefLineStatus_GuidanceIntervalVal = 2131231467;

			public const int RefLineStatus_LengthTitle = 2131231468;

			public const int RefLineStatus_LengthUnit = 2131231469;

			public const int RefLineStatus_LengthVal = 2131231470;

			public const int RefLineStatus_Slash1 = 2131231471;

			public const int RefLineStatus_Slash2 = 2131231472;

			public const int RefLineStatus_Slash3 = 2131231473;

			public const int RefLineStatus_Title = 2131231474;

			public const int RefLineStatus_Type = 2131231475;

			public const int refline_list_menu_clearselection = 2131232547;

			public const int refline_list_menu_delete = 2131232548;

			public const int refline_list_menu_organizereflines = 2131232549;

			public const int refline_list_menu_selectall = 2131232550;

			public const int RegisterButton = 2131231476;

			public const int RegisterWithEmailButtonImgBtn = 2131231477;

			public const int RegisterWithGoogleButtonImgBtn = 2131231478;

			public const int RemoveAccountButton = 2131231479;

			public const int RemoveAccountLayout = 2131231480;

			public const int ResetPasswordButton = 2131231481;

			public const int ResetPasswordLayout = 2131231482;

			public const int ReturnButton = 2131231483;

			public const int reverseSawtooth = 2131232551;

			public const int right = 2131232552;

			public const int RightButtonInner = 2131231484;

			public const int rightToLeft = 2131232553;

			public const int right_icon = 2131232554;

			public const int right_side = 2131232555;

			public const int rounded = 2131232556;

			public const int row_index_key = 2131232557;

			public const int satellite = 2131232558;

			public const int save_non_transition_alpha = 2131232559;

			public const int save_overlay_view = 2131232560;

			public const int sawtooth = 2131232561;

			public const int scale = 2131232562;

			public const int screen = 2131232563;

			public const int scroll = 2131232564;

			public const int scrollable = 2131232568;

			public const int ScrolledAlertDialogMessageText1 = 2131231490;

			public const int ScrolledAlertDialogMessageText2 = 2131231491;

			public const int scrollIndicatorDown = 2131232565;

			public const int scrollIndicatorUp = 2131232566;

			public const int scrollView = 2131232567;

			public const int search_badge = 2131232569;

			public const int search_bar = 2131232570;

			public const int search_button = 2131232571;

			public const int search_close_btn = 2131232572;

			public const int search_edit_frame = 2131232573;

			public const int search_go_btn = 2131232574;

			public const int search_mag_icon = 2131232575;

			public const int search_plate = 2131232576;

			public const int search_src_text = 2131232577;

			public const int search_voice_btn = 2131232578;

			public const int selected = 2131232580;

			public const int selection_type = 2131232581;

			public const int SelectPlanDialogButtonBgView = 2131231492;

			public const int SelectPlanDialogCancelText = 2131231493;

			public const int SelectPlanDialogLayout = 2131231496;

			public const int SelectPlanDialogLLMonth = 2131231494;

			public const int SelectPlanDialogLLYear = 2131231495;

			public const int SelectPlanDialogSubscribeMonth = 2131231497;

			public const int SelectPlanDialogSubscribeYear = 2131231498;

			public const int SelectPlanDialogTitle = 2131231499;

			public const int SelectPlanMonthPriceForYear = 2131231500;

			public const int SelectPlanMonthPricePerMonth = 2131231501;

			public const int SelectPlanYearPriceForYear = 2131231502;

			public const int select_dialog_listview = 2131232579;

			public const int SendMeNewsCheckBox = 2131231503;

			public const int SettingActivityFirestoreSessionId = 2131231504;

			public const int SettingAgriBusGyroCalibrationCautionMessage = 2131231505;

			public const int SettingAgriBusGyroCalibrationMeasureButton = 2131231506;

			public const int SettingAgriBusGyroCalibrationMessage = 2131231507;

			public const int SettingAgriBusGyroCalibrationPitchEditText = 2131231508;

			public const int SettingAgriBusGyroCalibrationPitchLayout = 2131231509;

			public const int SettingAgriBusGyroCalibrationPitchTextView = 2131231510;

			public const int SettingAgriBusGyroCalibrationRollEditText = 2131231511;

			public const int SettingAgriBusGyroCalibrationRollHeaderTextView = 2131231512;

			public const int SettingAgriBusGyroCalibrationRollLayout = 2131231513;

			public const int SettingAgriBusGyroCalibrationYawEditText = 2131231514;

			public const int SettingAgriBusGyroCalibrationYawLayout = 2131231515;

			public const int SettingAgriBusGyroCalibrationYawTextView = 2131231516;

			public const int SettingAgriBusMountingDeviceFaceMessageTextView = 2131231517;

			public const int SettingAgriBusMountingDeviceFaceSpinner = 2131231518;

			public const int SettingAgriBusMountingDirectionEditText = 2131231519;

			public const int SettingAgriBusMountingDirectionTextView = 2131231520;

			public const int SettingAgriBusMountingFaceMessageTextView = 2131231521;

			public const int SettingAgriBusMountingFaceSpinner = 2131231522;

			public const int SettingAgriBusMountingImg = 2131231523;

			public const int SettingAgriBusMountingMessage = 2131231524;

			public const int SettingAgriBusMountingPitchEditText = 2131231525;

			public const int SettingAgriBusMountingPitchTextView = 2131231526;

			public const int SettingAgriBusMountingRollEditText = 2131231527;

			public const int SettingAgriBusMountingRollPitchMeasureButton = 2131231528;

			public const int SettingAgriBusMountingRollTextView = 2131231529;

			public const int SettingAgriBusNowMessage = 2131231530;

			public const int SettingAgriBusNowSwitch = 2131231531;

			public const int SettingAntennaPositionCautionMessage = 2131231532;

			public const int SettingAntennaPositionConceptImageView = 2131231533;

			public const int SettingAntennaPositionG = 2131231534;

			public const int SettingAntennaPositionHeadingOffsetEditText = 2131231535;

			public const int SettingAntennaPositionHeadingOffsetHeader = 2131231536;

			public const int SettingAntennaPositionHeadingOffsetLayout = 2131231537;

			public const int SettingAntennaPositionMessage = 2131231538;

			public const int SettingAntennaPositionXEditText = 2131231539;

			public const int SettingAntennaPositionXHeader = 2131231540;

			public const int SettingAntennaPositionXLayout = 2131231541;

			public const int SettingAntennaPositionYEditText = 2131231542;

			public const int SettingAntennaPositionYHeader = 2131231543;

			public const int SettingAntennaPositionYLayout = 2131231544;

			public const int SettingAntennaPositionZEditText = 2131231545;

			public const int SettingAntennaPositionZHeader = 2131231546;

			public const int SettingAntennaPositionZLayout = 2131231547;

			public const int SettingAutoDriveMessage = 2131231548;

			public const int SettingAutoDriveRearHitchControlCheckbox = 2131231549;

			public const int SettingAutoDriveRearHitchPosOnMovingDecrease = 2131231550;

			public const int SettingAutoDriveRearHitchPosOnMovingEditText = 2131231551;

			public const int SettingAutoDriveRearHitchPosOnMovingIncrease = 2131231552;

			public const int SettingAutoDriveRearHitchPosOnMovingSeekBar = 2131231553;

			public const int SettingAutoDriveRearHitchPosOnWorkingDecrease = 2131231554;

			public const int SettingAutoDriveRearHitchPosOnWorkingEditText = 2131231555;

			public const int SettingAutoDriveRearHitchPosOnWorkingIncrease = 2131231556;

			public const int SettingAutoDriveRearHitchPosOnWorkingSeekBar = 2131231557;

			public const int SettingAutoDriveRearPtoCommandOnMovingSpinner = 2131231558;

			public const int SettingAutoDriveRearPtoCommandOnWorkingSpinner = 2131231559;

			public const int SettingAutoDriveRearPtoControlCheckbox = 2131231560;

			public const int SettingAutoDriveSafetySensorEnablerCheckbox = 2131231561;

			public const int SettingAutoDriveVehicleSpeedControlCheckbox = 2131231562;

			public const int SettingAutoDriveVehicleSpeedOnMovingEditText = 2131231563;

			public const int SettingAutoDriveVehicleSpeedOnWorkingEditText = 2131231564;

			public const int SettingAutoDriveVehicleSpeedRatioOnBackwardDecrease = 2131231565;

			public const int SettingAutoDriveVehicleSpeedRatioOnBackwardEditText = 2131231566;

			public const int SettingAutoDriveVehicleSpeedRatioOnBackwardIncrease = 2131231567;

			public const int SettingAutoDriveVehicleSpeedRatioOnBackwardSeekBar = 2131231568;

			public const int SettingAutoDriveVehicleSpeedRatioOnTurningDecrease = 2131231569;

			public const int SettingAutoDriveVehicleSpeedRatioOnTurningEditText = 2131231570;

			public const int SettingAutoDriveVehicleSpeedRatioOnTurningIncrease = 2131231571;

			public const int SettingAutoDriveVehicleSpeedRatioOnTurningSeekBar = 2131231572;

			public const int SettingAutoDriveVehicleSpeedUnitOnMovingTextView = 2131231573;

			public const int SettingAutoDriveVehicleSpeedUnitOnWorkingTextView = 2131231574;

			public const int SettingAutoSteerCenterAutoAdjustmentSwitch = 2131231575;

			public const int SettingAutoSteerCenterAutoSetAtStarted = 2131231576;

			public const int SettingAutoSteerCenterCalButton = 2131231577;

			public const int SettingAutoSteerCenterOffsetEditText = 2131231578;

			public const int SettingAutoSteerDeadZoneEditText = 2131231582;

			public const int SettingAutoSteerDGainDecrease = 2131231579;

			public const int SettingAutoSteerDGainIncrease = 2131231580;

			public const int SettingAutoSteerDGainSeekBar = 2131231581;

			public const int SettingAutoSteerFaqButton = 2131231583;

			public const int SettingAutoSteerForecastingTimeEditText = 2131231584;

			public const int SettingAutoSteerHxgnMotorGainHigh = 2131231585;

			public const int SettingAutoSteerHxgnMotorGainLayout = 2131231586;

			public const int SettingAutoSteerHxgnMotorGainLow = 2131231587;

			public const int SettingAutoSteerHxgnMotorGainNormal = 2131231588;

			public const int SettingAutoSteerHxgnMotorGainRadioGroup = 2131231589;

			public const int SettingAutoSteerHxgnMotorGainTextView = 2131231590;

			public const int SettingAutoSteerHxgnOverrideThresholdDecrease = 2131231591;

			public const int SettingAutoSteerHxgnOverrideThresholdEditText = 2131231592;

			public const int SettingAutoSteerHxgnOverrideThresholdIncrease = 2131231593;

			public const int SettingAutoSteerHxgnOverrideThresholdLayout = 2131231594;

			public const int SettingAutoSteerHxgnOverrideThresholdSeekbar = 2131231595;

			public const int SettingAutoSteerHxgnOverrideThresholdTitle = 2131231596;

			public const int SettingAutoSteerIGainDecrease = 2131231597;

			public const int SettingAutoSteerIGainHighDecrease = 2131231598;

			public const int SettingAutoSteerIGainHighIncrease = 2131231599;

			public const int SettingAutoSteerIGainHighSeekBar = 2131231600;

			public const int SettingAutoSteerIGainIncrease = 2131231601;

			public const int SettingAutoSteerIGainSeekBar = 2131231602;

			public const int SettingAutoSteerKeyaOverrideThresholdDecrease = 2131231603;

			public const int SettingAutoSteerKeyaOverrideThresholdEditText = 2131231604;

			public const int SettingAutoSteerKeyaOverrideThresholdIncrease = 2131231605;

			public const int SettingAutoSteerKeyaOverrideThresholdLayout = 2131231606;

			public const int SettingAutoSteerKeyaOverrideThresholdSeekbar = 2131231607;

			public const int SettingAutoSteerKeyaOverrideThresholdTitle = 2131231608;

			public const int SettingAutoSteerMaxSteeringAngleAutoAdjustment = 2131231609;

			public const int SettingAutoSteerMaxSteeringAngleOnWorkingEditText = 2131231610;

			public const int SettingAutoSteerMessage = 2131231611;

			public const int SettingAutoSteerOptionLayout = 2131231612;

			public const int SettingAutoSteerOptionTextView = 2131231613;

			public const int SettingAutoSteerParamDGainEditText = 2131231620;

			public const int SettingAutoSteerParamDGainTitle = 2131231621;

			public const int SettingAutoSteerParamIGainEditText = 2131231622;

			public const int SettingAutoSteerParamIGainHighEditText = 2131231623;

			public const int SettingAutoSteerParamIGainHighTitle = 2131231624;

			public const int SettingAutoSteerParamIGainTitle = 2131231625;

			public const int SettingAutoSteerParamPGainEditText = 2131231626;

			public const int SettingAutoSteerParamPGainHighEditText = 2131231627;

			public const int SettingAutoSteerParamPGainHighTitle = 2131231628;

			public const int SettingAutoSteerParamPGainTitle = 2131231629;

			public const int SettingAutoSteerPGainDecrease = 2131231614;

			public const int SettingAutoSteerPGainHighDecrease = 2131231615;

			public const int SettingAutoSteerPGainHighIncrease = 2131231616;

			public const int SettingAutoSteerPGainHighSeekBar = 2131231617;

			public const int SettingAutoSteerPGainIncrease = 2131231618;

			public const int SettingAutoSteerPGainSeekBar = 2131231619;

			public const int SettingAutoSteerPidImage = 2131231630;

			public const int SettingAutoSteerRefPointType = 2131231631;

			public const int SettingAutoSteerRefPointTypeSpinner = 2131231632;

			public const int SettingAutoSteerResetInternalParamsButton = 2131231633;

			public const int SettingAutoSteerSetDefaultValueButton = 2131231634;

			public const int SettingAutoSteerSightPointOffsetEditText = 2131231635;

			public const int SettingAutoSteerSteeringCenterOffsetUnitTextView = 2131231636;

			public const int SettingAutoSteerTuningTipsButton = 2131231637;

			public const int SettingAutoSteerTypeSpinner = 2131231638;

			public const int SettingAutoSteerTypeTextView = 2131231639;

			public const int SettingAutoSteerVariableRateParamsSwitch = 2131231640;

			public const int SettingAutoSteerWheelBaseEditText = 2131231641;

			public const int SettingBluetoothDeviceEmptyState = 2131231642;

			public const int SettingBluetoothDeviceMessage = 2131231643;

			public const int SettingBluetoothDeviceName = 2131231644;

			public const int SettingBluetoothDeviceNameBackGround = 2131231645;

			public const int SettingBluetoothDeviceNameLayout = 2131231646;

			public const int SettingBluetoothDeviceRecyclerView = 2131231647;

			public const int SettingBluetoothDeviceScanButton = 2131231648;

			public const int SettingConfigurationDetailViewBackGround = 2131231649;

			public const int SettingConfigurationDetailViewCaption = 2131231650;

			public const int SettingConfigurationDetailViewMenuButton = 2131231651;

			public const int SettingConfigurationDetailViewName = 2131231652;

			public const int SettingConfigurationDuplicateDialogCaptionEditText = 2131231653;

			public const int SettingConfigurationDuplicateDialogCaptionEditTextLayout = 2131231654;

			public const int SettingConfigurationDuplicateDialogMessage = 2131231655;

			public const int SettingConfigurationDuplicateDialogNameEditText = 2131231656;

			public const int SettingConfigurationDuplicateDialogNameEditTextLayout = 2131231657;

			public const int SettingConfigurationMenuDuplicate = 2131231658;

			public const int SettingConfigurationMenuRemove = 2131231659;

			public const int SettingConfigurationMenuRename = 2131231660;

			public const int SettingConfigurationMenuSelect = 2131231661;

			public const int SettingConfigurationMessage = 2131231662;

			public const int SettingConfigurationRecyclerView = 2131231663;

			public const int SettingConfigurationRemoveDialogMessage = 2131231664;

			public const int SettingConfigurationRenameDialogCaptionEditText = 2131231665;

			public const int SettingConfigurationRenameDialogCaptionEditTextLayout = 2131231666;

			public const int SettingConfigurationRenameDialogMessage = 2131231667;

			public const int SettingConfigurationRenameDialogNameEditText = 2131231668;

			public const int SettingConfigurationRenameDialogNameEditTextLayout = 2131231669;

			public const int SettingConfigurationSyncButton = 2131231670;

			public const int SettingDialogAppBarLayout = 2131231671;

			public const int SettingDialogAutoSteerIcon = 2131231672;

			public const int SettingDialogAutoSteerIconBase = 2131231674;

			public const int SettingDialogAutoSteerIconBG = 2131231673;

			public const int SettingDialogCenter = 2131231675;

			public const int SettingDialogColumn1 = 2131231676;

			public const int SettingDialogColumn2 = 2131231677;

			public const int SettingDialogCoordinatorLayout = 2131231678;

			public const int SettingDialogGpsIcon = 2131231679;

			public const int SettingDialogGpsIconBase = 2131231681;

			public const int SettingDialogGpsIconBG = 2131231680;

			public const int SettingDialogImplementIcon = 2131231682;

			public const int SettingDialogImplementIconBase = 2131231684;

			public const int SettingDialogImplementIconBG = 2131231683;

			public const int SettingDialogLayout = 2131231685;

			public const int SettingDialogMenuRecyclerView = 2131231686;

			public const int SettingDialogMenuViewFlipperAgriBusGyroCalibration = 2131231687;

			public const int SettingDialogMenuViewFlipperAgriBusMounting = 2131231688;

			public const int SettingDialogMenuViewFlipperAgriBusNow = 2131231689;

			public const int SettingDialogMenuViewFlipperAntennaPosition = 2131231690;

			public const int SettingDialogMenuViewFlipperAutoDrive = 2131231691;

			public const int SettingDialogMenuViewFlipperAutoSteer = 2131231692;

			public const int SettingDialogMenuViewFlipperBluetoothDevice = 2131231693;

			public const int SettingDialogMenuViewFlipperConfiguration = 2131231694;

			public const int SettingDialogMenuViewFlipperGnssCorrection = 2131231695;

			public const int SettingDialogMenuViewFlipperGnssSource = 2131231696;

			public const int SettingDialogMenuViewFlipperHeadsetHookButtonUsage = 2131231697;

			public const int SettingDialogMenuViewFlipperImplementCenterPosition = 2131231698;

			public const int SettingDialogMenuViewFlipperInterpolate = 2131231699;

			public const int SettingDialogMenuViewFlipperLightBar = 2131231700;

			public const int SettingDialogMenuViewFlipperRearHitchRefPosition = 2131231701;

			public const int SettingDialogMenuViewFlipperRefLine = 2131231702;

			public const int SettingDialogMenuViewFlipperShowMap = 2131231703;

			public const int SettingDialogMenuViewFlipperSmoothing = 2131231704;

			public const int SettingDialogMenuViewFlipperTcpPort = 2131231705;

			public const int SettingDialogMenuViewFlipperUsbSerial = 2131231706;

			public const int SettingDialogMenuViewFlipperVehicleSymbol = 2131231707;

			public const int SettingDialogMenuViewFlipperVolume = 2131231708;

			public const int SettingDialogMenuViewFlipperWorkTrack = 2131231709;

			public const int SettingDialogMenuViewFlipperWorkWidthGuidanceInterval = 2131231710;

			public const int SettingDialogOtherIcon = 2131231711;

			public const int SettingDialogOtherIconBase = 2131231713;

			public const int SettingDialogOtherIconBG = 2131231712;

			public const int SettingDialogRefLineIcon = 2131231714;

			public const int SettingDialogRefLineIconBase = 2131231716;

			public const int SettingDialogRefLineIconBG = 2131231715;

			public const int SettingDialogStandardPlanIsNeeded = 2131231717;

			public const int SettingDialogToolbar = 2131231718;

			public const int SettingDialogToolbarTitle = 2131231719;

			public const int SettingDialogVehicleIcon = 2131231720;

			public const int SettingDialogVehicleIconBase = 2131231722;

			public const int SettingDialogVehicleIconBG = 2131231721;

			public const int SettingGnssCorrectionCasterSwitch = 2131231723;

			public const int SettingGnssCorrectionCompleted = 2131231724;

			public const int SettingGnssCorrectionEGCastCheckbox = 2131231725;

			public const int SettingGnssCorrectionHokurenFields = 2131231726;

			public const int SettingGnssCorrectionHokurenPasswordEditText = 2131231727;

			public const int SettingGnssCorrectionHokurenPasswordHeader = 2131231728;

			public const int SettingGnssCorrectionHokurenPasswordLayout = 2131231729;

			public const int SettingGnssCorrectionHokurenPortEditText = 2131231730;

			public const int SettingGnssCorrectionHokurenPortHeader = 2131231731;

			public const int SettingGnssCorrectionHokurenPortLayout = 2131231732;

			public const int SettingGnssCorrectionHokurenSwitch = 2131231733;

			public const int SettingGnssCorrectionHokurenUserEditText = 2131231734;

			public const int SettingGnssCorrectionHokurenUserHeader = 2131231735;

			public const int SettingGnssCorrectionHokurenUserLayout = 2131231736;

			public const int SettingGnssCorrectionHostEditText = 2131231737;

			public const int SettingGnssCorrectionHostHeader = 2131231738;

			public const int SettingGnssCorrectionHostLayout = 2131231739;

			public const int SettingGnssCorrectionInputFields = 2131231740;

			public const int SettingGnssCorrectionMainLayout = 2131231741;

			public const int SettingGnssCorrectionMasterSwitch = 2131231742;

			public const int SettingGnssCorrectionMessage = 2131231743;

			public const int SettingGnssCorrectionMountPointRadio = 2131231744;

			public const int SettingGnssCorrectionMountPointRadioOwnMp = 2131231745;

			public const int SettingGnssCorrectionMountPointRadioSharedMp = 2131231746;

			public const int SettingGnssCorrectionNtripClientRadio = 2131231747;

			public const int SettingGnssCorrectionNtripClientRadioDevice = 2131231748;

			public const int SettingGnssCorrectionNtripClientRadioNavi = 2131231749;

			public const int SettingGnssCorrectionNtripClientTextView = 2131231750;

			public const int SettingGnssCorrectionNtripPasswordEditText = 2131231751;

			public const int SettingGnssCorrectionNtripPasswordHeader = 2131231752;

			public const int SettingGnssCorrectionNtripPasswordLayout = 2131231753;

			public const int SettingGnssCorrectionNtripPathEditText = 2131231754;

			public const int SettingGnssCorrectionNtripPathHeader = 2131231755;

			public const int SettingGnssCorrectionNtripPathLayout = 2131231756;

			public const int SettingGnssCorrectionNtripUserEditText = 2131231757;

			public const int SettingGnssCorrectionNtripUserHeader = 2131231758;

			public const int SettingGnssCorrectionNtripUserLayout = 2131231759;

			public const int SettingGnssCorrectionOtherTypeRadio = 2131231760;

			public const int SettingGnssCorrectionOtherTypeRadioLoRa = 2131231761;

			public const int SettingGnssCorrectionOtherTypeRadioNtripV1 = 2131231762;

			public const int SettingGnssCorrectionOtherTypeRadioTcpRaw = 2131231763;

			public const int SettingGnssCorrectionOtherTypeTextView = 2131231764;

			public const int SettingGnssCorrectionPortEditText = 2131231765;

			public const int SettingGnssCorrectionPortHeader = 2131231766;

			public const int SettingGnssCorrectionPortLayout = 2131231767;

			public const int SettingGnssCorrectionSendGxggaCheckbox = 2131231768;

			public const int SettingGnssSourceAgriBusG2 = 2131231769;

			public const int SettingGnssSourceAgriBusGMini = 2131231770;

			public const int SettingGnssSourceAgriBusGMiniR = 2131231771;

			public const int SettingGnssSourceAgriBusGPlus = 2131231772;

			public const int SettingGnssSourceBluetooth = 2131231773;

			public const int SettingGnssSourceInternal = 2131231774;

			public const int SettingGnssSourceMessage = 2131231775;

			public const int SettingGnssSourceNtripClient = 2131231776;

			public const int SettingGnssSourceRadioGroup = 2131231777;

			public const int SettingGnssSourceTcpPort = 2131231778;

			public const int SettingGnssSourceUsb = 2131231779;

			public const int SettingGnssSourceVirtual = 2131231780;

			public const int SettingGuidanceIntervalHeader1 = 2131231781;

			public const int SettingGuidanceIntervalHeader2 = 2131231782;

			public const int SettingGuidanceIntervalLayout = 2131231783;

			public const int SettingGuidanceIntervalValue = 2131231784;

			public const int SettingHeadsetHookButtonUsageMessage = 2131231785;

			public const int SettingHeadsetHookButtonUsageNone = 2131231786;

			public const int SettingHeadsetHookButtonUsageRadioGroup = 2131231787;

			public const int SettingHeadsetHookButtonUsageToggleWorkState = 2131231788;

			public const int SettingHeadsetHookButtonUsageTurnWorkStateOffWhilePushing = 2131231789;

			public const int SettingHeadsetHookButtonUsageTurnWorkStateOnWhilePushing = 2131231790;

			public const int SettingHeadsetHookButtonUsageWiredOnly = 2131231791;

			public const int SettingImplementCenterPositionCautionMessage = 2131231792;

			public const int SettingImplementCenterPositionConceptImageView = 2131231793;

			public const int SettingImplementCenterPositionI = 2131231794;

			public const int SettingImplementCenterPositionMessage = 2131231795;

			public const int SettingImplementCenterPositionXEditText = 2131231796;

			public const int SettingImplementCenterPositionXHeader = 2131231797;

			public const int SettingImplementCenterPositionXLayout = 2131231798;

			public const int SettingImplementCenterPositionYEditText = 2131231799;

			public const int SettingImplementCenterPositionYHeader = 2131231800;

			public const int SettingImplementCenterPositionYLayout = 2131231801;

			public const int SettingImplementCenterPositionZEditText = 2131231802;

			public const int SettingImplementCenterPositionZHeader = 2131231803;

			public const int SettingImplementCenterPositionZLayout = 2131231804;

			public const int SettingInterpolateDirectionEditText = 2131231805;

			public const int SettingInterpolateDirectionImageView = 2131231806;

			public const int SettingInterpolateDirectionTextView = 2131231807;

			public const int SettingInterpolateInstrumentDetail = 2131231808;

			public const int SettingInterpolateInstrumentDetailCenter = 2131231809;

			public const int SettingInterpolateInstrumentLayout = 2131231810;

			public const int SettingInterpolateMessage = 2131231811;

			public const int SettingInterpolatePitchEditText = 2131231812;

			public const int SettingInterpolatePitchTextView = 2131231813;

			public const int SettingInterpolateRollEditText = 2131231814;

			public const int SettingInterpolateRollPitchImageView = 2131231815;

			public const int SettingInterpolateRollPitchMeasureButton = 2131231816;

			public const int SettingInterpolateRollTextView = 2131231817;

			public const int SettingInterpolateSenserNotAvailableTextView = 2131231818;

			public const int SettingInterpolateSwitch = 2131231819;

			public const int SettingLightBarDisplacement = 2131231820;

			public const int SettingLightBarMessage = 2131231821;

			public const int SettingLightBarNavigation = 2131231822;

			public const int SettingLightBarRadioGroup = 2131231823;

			public const int SettingMenuViewHeaderLayout = 2131231824;

			public const int SettingMenuViewHeaderTextView = 2131231825;

			public const int SettingMenuViewItemBackGround = 2131231826;

			public const int SettingMenuViewItemImageView = 2131231827;

			public const int SettingMenuViewItemLayout = 2131231828;

			public const int SettingMenuViewItemTextView = 2131231829;

			public const int SettingRearHitchRefPositionCautionMessage = 2131231830;

			public const int SettingRearHitchRefPositionConceptImageView = 2131231831;

			public const int SettingRearHitchRefPositionH = 2131231832;

			public const int SettingRearHitchRefPositionMessage = 2131231833;

			public const int SettingRearHitchRefPositionXEditText = 2131231834;

			public const int SettingRearHitchRefPositionXHeader = 2131231835;

			public const int SettingRearHitchRefPositionXLayout = 2131231836;

			public const int SettingRearHitchRefPositionYEditText = 2131231837;

			public const int SettingRearHitchRefPositionYHeader = 2131231838;

			public const int SettingRearHitchRefPositionYLayout = 2131231839;

			public const int SettingRearHitchRefPositionZEditText = 2131231840;

			public const int SettingRearHitchRefPositionZHeader = 2131231841;

			public const int SettingRearHitchRefPositionZLayout = 2131231842;

			public const int SettingRefLineMessage = 2131231843;

			public const int SettingsActivityAboutThisSoftWare = 2131231926;

			public const int SettingsActivityAllowFullScreen = 2131231927;

			public const int SettingsActivityAllowFullScreenSwitch = 2131231928;

			public const int SettingsActivityFactoryReset = 2131231929;

			public const int SettingsActivityHelpCenter = 2131231930;

			public const int SettingsActivityHelpCenterNewRequest = 2131231931;

			public const int SettingsActivityLayout = 2131231932;

			public const int SettingsActivityLine1 = 2131231933;

			public const int SettingsActivityLine2 = 2131231934;

			public const int SettingsActivityLine3 = 2131231935;

			public const int SettingsActivityLine4 = 2131231936;

			public const int SettingsActivityLine5 = 2131231937;

			public const int SettingsActivityLine6 = 2131231938;

			public const int SettingsActivityLine7 = 2131231939;

			public const int SettingsActivityLine8 = 2131231940;

			public const int SettingsActivityLineA = 2131231941;

			public const int SettingsActivityLineB = 2131231942;

			public const int SettingsActivityPrivacyPolicy = 2131231943;

			public const int SettingsActivityResetHomeVisibility = 2131231944;

			public const int SettingsActivityTerm = 2131231945;

			public const int SettingsActivityToolbar = 2131231946;

			public const int SettingsActivityUnit = 2131231947;

			public const int SettingsActivityUnitValue = 2131231948;

			public const int SettingsActivityWriteAppReview = 2131231949;

			public const int SettingShowHokurenPasswordCheckBox = 2131231844;

			public const int SettingShowMap0 = 2131231845;

			public const int SettingShowMap100 = 2131231846;

			public const int SettingShowMap50 = 2131231847;

			public const int SettingShowMapCautionMessage = 2131231848;

			public const int SettingShowMapMessage = 2131231849;

			public const int SettingShowMapRadioGroup = 2131231850;

			public const int SettingShowNtripPasswordCheckBox = 2131231851;

			public const int SettingSmoothingAccelLowPassRatioDecrease = 2131231852;

			public const int SettingSmoothingAccelLowPassRatioEditText = 2131231853;

			public const int SettingSmoothingAccelLowPassRatioIncrease = 2131231854;

			public const int SettingSmoothingAccelLowPassRatioLayout = 2131231855;

			public const int SettingSmoothingAccelLowPassRatioSeekBar = 2131231856;

			public const int SettingSmoothingAccelLowPassRatioTitle = 2131231857;

			public const int SettingSmoothingCautionMessage = 2131231858;

			public const int SettingSmoothingGyroLowPassRatioDecrease = 2131231859;

			public const int SettingSmoothingGyroLowPassRatioEditText = 2131231860;

			public const int SettingSmoothingGyroLowPassRatioIncrease = 2131231861;

			public const int SettingSmoothingGyroLowPassRatioLayout = 2131231862;

			public const int SettingSmoothingGyroLowPassRatioSeekBar = 2131231863;

			public const int SettingSmoothingGyroLowPassRatioTitle = 2131231864;

			public const int SettingSmoothingHeadingLowPassRatioDecrease = 2131231865;

			public const int SettingSmoothingHeadingLowPassRatioEditText = 2131231866;

			public const int SettingSmoothingHeadingLowPassRatioIncrease = 2131231867;

			public const int SettingSmoothingHeadingLowPassRatioLayout = 2131231868;

			public const int SettingSmoothingHeadingLowPassRatioSeekBar = 2131231869;

			public const int SettingSmoothingHeadingLowPassRatioTitle = 2131231870;

			public const int SettingSmoothingMessage = 2131231871;

			public const int SettingSmoothingSetDefaultValueButton = 2131231872;

			public const int SettingSpecificPointAlphaRatioDecrease = 2131231873;

			public const int SettingSpecificPointAlphaRatioEditText = 2131231874;

			public const int SettingSpecificPointAlphaRatioIncrease = 2131231875;

			public const int SettingSpecificPointAlphaRatioLayout = 2131231876;

			public const int SettingSpecificPointAlphaRatioSeekBar = 2131231877;

			public const int SettingSpecificPointAlphaRatioTitle = 2131231878;

			public const int SettingSpecificPointCaption = 2131231879;

			public const int SettingSpecificPointZoomRatioDecrease = 2131231880;

			public const int SettingSpecificPointZoomRatioEditText = 2131231881;

			public const int SettingSpecificPointZoomRatioIncrease = 2131231882;

			public const int SettingSpecificPointZoomRatioLayout = 2131231883;

			public const int SettingSpecificPointZoomRatioSeekBar = 2131231884;

			public const int SettingSpecificPointZoomRatioTitle = 2131231885;

			public const int SettingStandardPlanIsNeededMessage = 2131231886;

			public const int SettingTcpPortHostEditText = 2131231887;

			public const int SettingTcpPortHostHeader = 2131231888;

			public const int SettingTcpPortMessage = 2131231889;

			public const int SettingTcpPortPortEditText = 2131231890;

			public const int SettingTcpPortPortHeader = 2131231891;

			public const int SettingTcpPortUseLocalhostCheckbox = 2131231892;

			public const int SettingUsbSerialBaudrateSpinner = 2131231893;

			public const int SettingUsbSerialBaudrateUnit = 2131231894;

			public const int SettingUsbSerialMessage = 2131231895;

			public const int SettingVehicleSymbolAlphaRatioDecrease = 2131231896;

			public const int SettingVehicleSymbolAlphaRatioEditText = 2131231897;

			public const int SettingVehicleSymbolAlphaRatioIncrease = 2131231898;

			public const int SettingVehicleSymbolAlphaRatioLayout = 2131231899;

			public const int SettingVehicleSymbolAlphaRatioSeekBar = 2131231900;

			public const int SettingVehicleSymbolAlphaRatioTitle = 2131231901;

			public const int SettingVehicleSymbolCaption = 2131231902;

			public const int SettingVehicleSymbolMessage = 2131231903;

			public const int SettingVehicleSymbolSetDefaultValueButton = 2131231904;

			public const int SettingVehicleSymbolZoomRatioDecrease = 2131231905;

			public const int SettingVehicleSymbolZoomRatioEditText = 2131231906;

			public const int SettingVehicleSymbolZoomRatioIncrease = 2131231907;

			public const int SettingVehicleSymbolZoomRatioLayout = 2131231908;

			public const int SettingVehicleSymbolZoomRatioSeekBar = 2131231909;

			public const int SettingVehicleSymbolZoomRatioTitle = 2131231910;

			public const int SettingVolumeMessage = 2131231911;

			public const int SettingVolumeSwitch = 2131231912;

			public const int SettingWorkTrackAutoMergeTaskRecordSwitch = 2131231913;

			public const int SettingWorkTrackDefaultFillSwitch = 2131231914;

			public const int SettingWorkTrackHiddenPastWorkTrackSwitch = 2131231915;

			public const int SettingWorkTrackMessage = 2131231916;

			public const int SettingWorkTrackTranslucentPastWorkTrackSwitch = 2131231917;

			public const int SettingWorkWidthGuidanceIntervalButton = 2131231918;

			public const int SettingWorkWidthGuidanceIntervalImageView = 2131231919;

			public const int SettingWorkWidthGuidanceIntervalMessage = 2131231920;

			public const int SettingWorkWidthGuidanceSumSectionsValue = 2131231921;

			public const int SettingWorkWidthHeader1 = 2131231922;

			public const int SettingWorkWidthHeader2 = 2131231923;

			public const int SettingWorkWidthLayout = 2131231924;

			public const int SettingWorkWidthValue = 2131231925;

			public const int SHIFT = 2131231485;

			public const int shortcut = 2131232582;

			public const int showCustom = 2131232583;

			public const int showHome = 2131232584;

			public const int ShowPasswordCheckBox = 2131231950;

			public const int showTitle = 2131232585;

			public const int SHOW_ALL = 2131231486;

			public const int SHOW_PATH = 2131231487;

			public const int SHOW_PROGRESS = 2131231488;

			public const int signal1 = 2131232586;

			public const int signal2 = 2131232587;

			public const int SignInButton = 2131231951;

			public const int SignInDialogCenter = 2131231952;

			public const int SignInLayout = 2131231953;

			public const int SignInPortraitGoogleLL = 2131231954;

			public const int SignInTitle = 2131231955;

			public const int SignInTitleG = 2131231956;

			public const int SignInTitleM = 2131231957;

			public const int SignInWithEmailButton = 2131231958;

			public const int SignInWithEmailButtonProgress = 2131231959;

			public const int SignInWithEmailButtonTpImg = 2131231960;

			public const int SignInWithEmailFormRL = 2131231961;

			public const int SignInWithGooleButton = 2131231962;

			public const int SignInWithGooleButtonProgress = 2131231963;

			public const int SignInWithGooleButtonTpImg = 2131231964;

			public const int SignUpDialogCenter = 2131231965;

			public const int SignUpFragmentBack = 2131231966;

			public const int SignUpFragmentEmailText = 2131231967;

			public const int SignUpFragmentFreeText = 2131231968;

			public const int SignUpFragmentLandscapeCenter = 2131231969;

			public const int SignUpFragmentLandscapeLayout = 2131231970;

			public const int SignUpFragmentPasswordText = 2131231971;

			public const int SignUpFragmentRegisterButton = 2131231972;

			public const int SignUpFragmentSignInLL = 2131231973;

			public const int SignUpFragmentSignInText = 2131231974;

			public const int SignUpFragmentSignUpWithEmailButton = 2131231975;

			public const int SignUpFragmentTitle = 2131231976;

			public const int SignUpFragmentTitleM = 2131231977;

			public const int SignUpFragmentWithEmailLL = 2131231978;

			public const int SignUpFragmentWithGooleButton = 2131231979;

			public const int SignUpLayout = 2131231980;

			public const int SignUpTitleG = 2131231981;

			public const int SignUpTitleM = 2131231982;

			public const int SignUpWithGooleButton = 2131231983;

			public const int SimpleRegisterButton = 2131231984;

			public const int SimpleSignUpEmailText = 2131231985;

			public const int SimpleSignUpLayout = 2131231986;

			public const int sin = 2131232588;

			public const int skipCollapsed = 2131232589;

			public const int slide = 2131232590;

			public const int snackbar_action = 2131232591;

			public const int snackbar_text = 2131232592;

			public const int snap = 2131232593;

			public const int snapMargins = 2131232594;

			public const int space1 = 2131232595;

			public const int spacer = 2131232596;

			public const int spacer_v = 2131232597;

			public const int special_effects_controller_view_tag = 2131232598;

			public const int SplashImageViewXXX = 2131231987;

			public const int spline = 2131232599;

			public const int split_action_bar = 2131232600;

			public const int spread = 2131232601;

			public const int spread_inside = 2131232602;

			public const int square = 2131232603;

			public const int src_atop = 2131232604;

			public const int src_in = 2131232605;

			public const int src_over = 2131232606;

			public const int standard = 2131232607;

			public const int start = 2131232608;

			public const int startHorizontal = 2131232609;

			public const int StartNaviFormButtonAtBottom = 2131231988;

			public const int StartNaviFormButtonProgress = 2131231989;

			public const int startToEnd = 2131232610;

			public const int StartTutorialActivity = 2131231990;

			public const int startVertical = 2131232611;

			public const int staticLayout = 2131232612;

			public const int staticPostLayout = 2131232613;

			public const int StatusDialogNestedScrollView = 2131231991;

			public const int StatusDialogTabLayout = 2131231992;

			public const int StatusDialogViewPager = 2131231993;

			public const int stop = 2131232614;

			public const int stretch = 2131232615;

			public const int submenuarrow = 2131232616;

			public const int submit_area = 2131232617;

			public const int SubscribeStandardNotNowBtn = 2131231994;

			public const int SubscriptionCard = 2131231995;

			public const int SubscriptionCardImgBtn = 2131231996;

			public const int SwitchTermsHtmlButton = 2131231997;

			public const int SYM = 2131231489;

			public const int tabMode = 2131232618;

			public const int tab_account = 2131232619;

			public const int tab_device = 2131232620;

			public const int tab_farm = 2131232621;

			public const int tab_home = 2131232622;

			public const int tab_work_report = 2131232623;

			public const int tag_accessibility_actions = 2131232624;

			public const int tag_accessibility_clickable_spans = 2131232625;

			public const int tag_accessibility_heading = 2131232626;

			public const int tag_accessibility_pane_title = 2131232627;

			public const int tag_on_apply_window_listener = 2131232628;

			public const int tag_on_receive_content_listener = 2131232629;

			public const int tag_on_receive_content_mime_types = 2131232630;

			public const int tag_screen_reader_focusable = 2131232631;

			public const int tag_state_description = 2131232632;

			public const int tag_transition_group = 2131232633;

			public const int tag_unhandled_key_event_manager = 2131232634;

			public const int tag_unhandled_key_listeners = 2131232635;

			public const int tag_window_insets_animation_callback = 2131232636;

			public const int TaskDetailInfoLayout = 2131232000;

			public const int TaskRecordDetailCommandButtonLayout = 2131232001;

			public const int TaskRecordDetailCompassView = 2131232002;

			public const int TaskRecordDetailInfoTrayView = 2131232003;

			public const int TaskRecordDetailLayout = 2131232004;

			public const int TaskRecordDetailMapView = 2131232005;

			public const int TaskRecordDetailText1 = 2131232006;

			public const int TaskRecordDetailText2 = 2131232007;

			public const int TaskRecordDetailText3 = 2131232008;

			public const int TaskRecordDetailText4 = 2131232009;

			public const int TaskRecordDetailText5 = 2131232010;

			public const int TaskRecordFragment = 2131232011;

			public const int TaskRecordFragmentButton1 = 2131232012;

			public const int TaskRecordFragmentButton2 = 2131232013;

			public const int TaskRecordFragmentCenterHorizontal = 2131232014;

			public const int TaskRecordFragmentCenterVertical = 2131232015;

			public const int TaskRecordFragmentDetailCompassView = 2131232016;

			public const int TaskRecordFragmentDetailInfoTrayView = 2131232017;

			public const int TaskRecordFragmentDetailMapView = 2131232018;

			public const int TaskRecordFragmentDetailMapViewLayout = 2131232019;

			public const int TaskRecordFragmentEmptyImage = 2131232020;

			public const int TaskRecordFragmentEmptyState = 2131232021;

			public const int TaskRecordFragmentEmptyStateButton = 2131232022;

			public const int TaskRecordFragmentEmptyText = 2131232023;

			public const int TaskRecordFragmentMapview = 2131232024;

			public const int TaskrecordFragmentMenuOverflow = 2131232072;

			public const int TaskrecordFragmentMenu_ClearSelection = 2131232073;

			public const int TaskrecordFragmentMenu_Delete = 2131232074;

			public const int TaskrecordFragmentMenu_Export = 2131232075;

			public const int TaskrecordFragmentMenu_OrganizeReflines = 2131232076;

			public const int TaskrecordFragmentMenu_OrganizeTaskrecords = 2131232077;

			public const int TaskrecordFragmentMenu_Selectall = 2131232078;

			public const int TaskRecordFragmentRecycleLayout = 2131232025;

			public const int TaskRecordFragmentRecyclerView = 2131232026;

			public const int TaskRecordFragmentToolbar = 2131232027;

			public const int TaskRecordListDialogAppBarLayout = 2131232028;

			public const int TaskRecordListDialogApplyLastTaskButton = 2131232029;

			public const int TaskRecordListDialogCenter = 2131232030;

			public const int TaskRecordListDialogCoordinatorLayout = 2131232031;

			public const int TaskRecordListDialogDetailCompassView = 2131232032;

			public const int TaskRecordListDialogDetailInfoTrayView = 2131232033;

			public const int TaskRecordListDialogDetailMapView = 2131232034;

			public const int TaskRecordListDialogDetailMapViewLayout = 2131232035;

			public const int TaskRecordListDialogDetailViewArea = 2131232036;

			public const int TaskRecordListDialogDetailViewCaption = 2131232037;

			public const int TaskRecordListDialogDetailViewDate = 2131232038;

			public const int TaskRecordListDialogDetailViewDistance = 2131232039;

			public const int TaskRecordListDialogDetailViewField = 2131232040;

			public const int TaskRecordListDialogDetailViewHaAndM = 2131232041;

			public const int TaskRecordListDialogDetailViewIcon = 2131232042;

			public const int TaskRecordListDialogDetailViewName = 2131232043;

			public const int TaskRecordListDialogDetailViewSlash = 2131232044;

			public const int TaskRecordListDialogDetailViewTime = 2131232045;

			public const int TaskRecordListDialogDetailViewWorking = 2131232046;

			public const int TaskRecordListDialogEmptyImage = 2131232047;

			public const int TaskRecordListDialogEmptyText = 2131232048;

			public const int TaskRecordListDialogExportButton = 2131232049;

			public const int TaskRecordListDialogGnssStatus = 2131232050;

			public const int TaskRecordListDialogLayout = 2131232051;

			public const int TaskRecordListDialogMapview = 2131232052;

			public const int TaskRecordListDialogRecyclerView = 2131232053;

			public const int TaskRecordListDialogShowDetailMapViewButton = 2131232054;

			public const int TaskRecordListDialogShowMapButton = 2131232055;

			public const int TaskRecordListDialogSpace = 2131232056;

			public const int TaskRecordListDialogToolbar = 2131232057;

			public const int TaskRecordStatusRL = 2131232058;

			public const int TaskRecordStatus_AreaColon = 2131232059;

			public const int TaskRecordStatus_AreaTitle = 2131232060;

			public const int TaskRecordStatus_AreaVal = 2131232061;

			public const int TaskRecordStatus_DateColon = 2131232062;

			public const int TaskRecordStatus_DateTitle = 2131232063;

			public const int TaskRecordStatus_DateVal = 2131232064;

			public const int TaskRecordStatus_DistanceColon = 2131232065;

			public const int TaskRecordStatus_DistanceTitle = 2131232066;

			public const int TaskRecordStatus_DistanceVal = 2131232067;

			public const int TaskRecordStatus_GnssSourceColon = 2131232068;

			public const int TaskRecordStatus_GnssSourceLayout = 2131232069;

			public const int TaskRecordStatus_GnssSourceTitle = 2131232070;

			public const int TaskRecordStatus_GnssSourceVal = 2131232071;

			public const int taskrecord_list_menu_clearselection = 2131232637;

			public const int taskrecord_list_menu_delete = 2131232638;

			public const int taskrecord_list_menu_export = 2131232639;

			public const int taskrecord_list_menu_merge = 2131232640;

			public const int taskrecord_list_menu_organizetaskrecords = 2131232641;

			public const int taskrecord_list_menu_selectall = 2131232642;

			public const int taskrecord_setting_menu_clearselection = 2131232643;

			public const int taskrecord_setting_menu_delete = 2131232644;

			public const int taskrecord_setting_menu_selectall = 2131232645;

			public const int tcpdatareceiving1 = 2131232646;

			public const int tcpdatareceiving2 = 2131232647;

			public const int tcprunning1 = 2131232648;

			public const int tcprunning2 = 2131232649;

			public const int TermAgreeOnTutorial = 2131232079;

			public const int TermFragmentLayout = 2131232080;

			public const int TermProgressbar = 2131232081;

			public const int TermsAndConditionsTextView = 2131232083;

			public const int TermsLayout = 2131232084;

			public const int TermVideoView = 2131232082;

			public const int terrain = 2131232650;

			public const int TestFirebaseAnalyticsLogging = 2131232085;

			public const int test_checkbox_android_button_tint = 2131232651;

			public const int test_checkbox_app_button_tint = 2131232652;

			public const int test_radiobutton_android_button_tint = 2131232653;

			public const int test_radiobutton_app_button_tint = 2131232654;

			public const int text = 2131232655;

			public const int Text1 = 2131232086;

			public const int text2 = 2131232656;

			public const int Text2 = 2131232087;

			public const int Text3 = 2131232088;

			public const int textEnd = 2131232657;

			public const int textinput_counter = 2131232665;

			public const int textinput_error = 2131232666;

			public const int textinput_helper_text = 2131232667;

			public const int textinput_placeholder = 2131232668;

			public const int textinput_prefix_text = 2131232669;

			public const int textinput_suffix_text = 2131232670;

			public const int textSpacerNoButtons = 2131232658;

			public const int textSpacerNoTitle = 2131232659;

			public const int textStart = 2131232660;

			public const int textTop = 2131232661;

			public const int text_input_end_icon = 2131232662;

			public const int text_input_error_icon = 2131232663;

			public const int text_input_start_icon = 2131232664;

			public const int time = 2131232671;

			public const int title = 2131232672;

			public const int titleDividerNoCustom = 2131232673;

			public const int title_new_devices = 2131232674;

			public const int title_paired_devices = 2131232675;

			public const int title_template = 2131232676;

			public const int toggle = 2131232677;

			public const int ToolTipsBackGround = 2131232091;

			public const int ToolTipsStartBackGround = 2131232092;

			public const int top = 2131232678;

			public const int topblank = 2131232680;

			public const int topPanel = 2131232679;

			public const int TOP_END = 2131231998;

			public const int TOP_START = 2131231999;

			public const int ToResetPasswordText = 2131232089;

			public const int ToSignInButton = 2131232090;

			public const int touch_outside = 2131232681;

			public const int TractorInfoLeftBlank = 2131232093;

			public const int TractorInfoListView = 2131232094;

			public const int TractorInfoView = 2131232095;

			public const int transitionToEnd = 2131232682;

			public const int transitionToStart = 2131232683;

			public const int transition_current_scene = 2131232684;

			public const int transition_layout_save = 2131232685;

			public const int transition_position = 2131232686;

			public const int transition_scene_layoutid_cache = 2131232687;

			public const int transition_transform = 2131232688;

			public const int triangle = 2131232689;

			public const int TutorialCard = 2131232096;

			public const int TutorialImgBtn = 2131232097;

			public const int TutorialLayout = 2131232098;

			public const int TutorialOverFlow = 2131232099;

			public const int TutorialTermText = 2131232100;

			public const int TutorialViewPager = 2131232101;

			public const int TutorialWelcomeContainer = 2131232102;

			public const int TutorialWelcomeImage = 2131232103;

			public const int TutorialWelcomeText = 2131232104;

			public const int @unchecked = 2131232690;

			public const int UnifiedNativeAdView = 2131232105;

			public const int uniform = 2131232691;

			public const int unlabeled = 2131232692;

			public const int up = 2131232693;

			public const int usbdevice1 = 2131232694;

			public const int usbdevice2 = 2131232695;

			public const int usbopened1 = 2131232696;

			public const int usbopened2 = 2131232697;

			public const int useLogo = 2131232698;

			public const int UserInfoCard = 2131232106;

			public const int UserInfoCardImgBtn = 2131232107;

			public const int verticalCenter = 2131232699;

			public const int ViewFlipper = 2131232110;

			public const int ViewFlipperGuidanceForm = 2131232111;

			public const int ViewFlipperSettingsForm = 2131232112;

			public const int ViewFlipperTractorInfoView = 2131232113;

			public const int ViewFlipperVTView = 2131232114;

			public const int view_offset_helper = 2131232700;

			public const int view_tree_lifecycle_owner = 2131232701;

			public const int view_tree_saved_state_registry_owner = 2131232702;

			public const int view_tree_view_model_store_owner = 2131232703;

			public const int visible = 2131232704;

			public const int visible_removing_fragment_view_tag = 2131232705;

			public const int VTObjectView = 2131232108;

			public const int VTView = 2131232109;

			public const int WebView = 2131232115;

			public const int WebViewContainer = 2131232116;

			public const int WebViewErrorText = 2131232117;

			public const int WebViewLayout = 2131232118;

			public const int WebViewProgressBar = 2131232119;

			public const int WebViewToolbar = 2131232120;

			public const int wide = 2131232706;

			public const int withinBounds = 2131232708;

			public const int withText = 2131232707;

			public const int WorkReportActivityToolbar = 2131232122;

			public const int WorkReportCalendarFrame = 2131232123;

			public const int WorkReportCard = 2131232124;

			public const int WorkReportDailyPickerDay = 2131232125;

			public const int WorkReportDailyPickerMonth = 2131232126;

			public const int WorkReportDailyPickerYear = 2131232127;

			public const int WorkReportDailyView = 2131232128;

			public const int WorkReportDatePickerTabLayout = 2131232129;

			public const int WorkReportDatePickerViewPager = 2131232130;

			public const int WorkReportDisplayNextPeriod = 2131232131;

			public const int WorkReportDisplayPeriod = 2131232132;

			public const int WorkReportDisplayPrevPeriod = 2131232133;

			public const int WorkReportExportButton = 2131232134;

			public const int WorkReportFrameLayout = 2131232135;

			public const int WorkReportImgBtn = 2131232136;

			public const int WorkReportLayout = 2131232137;

			public const int WorkReportMapCoverView = 2131232138;

			public const int WorkReportMapView = 2131232139;

			public const int WorkReportMonthlyPickerMonth = 2131232140;

			public const int WorkReportMonthlyPickerYear = 2131232141;

			public const int WorkReportMonthlyView = 2131232142;

			public const int WorkReportRootView = 2131232143;

			public const int WorkReportShowWorkReportButton = 2131232144;

			public const int WorkReportStandardBudge = 2131232145;

			public const int WorkReportSummaryColon = 2131232146;

			public const int WorkReportSummaryLL1 = 2131232147;

			public const int WorkReportSummaryLL2 = 2131232148;

			public const int WorkReportSummaryText_Averagespeed = 2131232149;

			public const int WorkReportSummaryText_TotalArea = 2131232150;

			public const int WorkReportSummaryText_TotalDistance = 2131232151;

			public const int WorkReportSummaryText_Works = 2131232153;

			public const int WorkReportSummaryText_WorkTime = 2131232152;

			public const int WorkReportSummaryValue_AverageSpeed = 2131232154;

			public const int WorkReportSummaryValue_TotalArea = 2131232155;

			public const int WorkReportSummaryValue_TotalDistance = 2131232156;

			public const int WorkReportSummaryValue_Works = 2131232158;

			public const int WorkReportSummaryValue_WorkTime = 2131232157;

			public const int WorkReportUserIcon = 2131232159;

			public const int WorkReportWeeklyPickerWeek = 2131232160;

			public const int WorkReportWeeklyPickerYear = 2131232161;

			public const int WorkReportWeeklyView = 2131232162;

			public const int WorReportUserNickName = 2131232121;

			public const int wrap = 2131232709;

			public const int wrap_content = 2131232710;

			public const int YouTubeHelpImgBtn = 2131232163;

			public const int zero_corner_chip = 2131232711;
		}
	}
}
#pragma warning restore 1591

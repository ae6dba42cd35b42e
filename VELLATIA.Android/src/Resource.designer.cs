#pragma warning disable 1591

// Made by aapt from Resources/ and Properties/AndroidManifest.xml; keep it in step with them.
namespace VELLATIA.Android
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("aapt", "1.0.0.0")]
	public partial class Resource
	{

		/// <summary>
		/// Generated resource class; the static constructors refresh resource ids at runtime before
		/// any field is used.
		/// </summary>
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public Resource()
		{
		}

		public partial class Drawable
		{

			// aapt resource value: 0x7f020000
			public static int car = 2130837504;

			// aapt resource value: 0x7f020001
			public static int eco_driving = 2130837505;

			// aapt resource value: 0x7f020002
			public static int iconcar = 2130837506;

			// aapt resource value: 0x7f020003
			public static int locationIcon = 2130837507;

			// aapt resource value: 0x7f020004
			public static int Splash = 2130837508;

			// aapt resource value: 0x7f020005
			public static int tab_camera = 2130837509;

			// aapt resource value: 0x7f020006
			public static int tab_maincharacterview = 2130837510;

			// aapt resource value: 0x7f020007
			public static int tab_map_webview = 2130837511;

			// aapt resource value: 0x7f020008
			public static int usbConnection = 2130837512;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public partial class Id
		{

			// aapt resource value: 0x7f06007d
			public static int AcceleratorPedalPositionFieldPickerButton = 2131099773;

			// aapt resource value: 0x7f0600b1
			public static int ActionLoader = 2131099825;

			// aapt resource value: 0x7f06008b
			public static int AddVehicleButton = 2131099787;

			// aapt resource value: 0x7f060034
			public static int AdvancedItems = 2131099700;

			// aapt resource value: 0x7f06007e
			public static int AirflowFieldPickerButton = 2131099774;

			// aapt resource value: 0x7f060123
			public static int BadgeRestart = 2131099939;

			// aapt resource value: 0x7f060122
			public static int ButtonActionBarAbout = 2131099938;

			// aapt resource value: 0x7f06002c
			public static int ButtonActionBarCheck = 2131099692;

			// aapt resource value: 0x7f06002a
			public static int ButtonActionBarClose = 2131099690;

			// aapt resource value: 0x7f06002b
			public static int ButtonActionBarDelete = 2131099691;

			// aapt resource value: 0x7f060096
			public static int ButtonActionBarHamburger = 2131099798;

			// aapt resource value: 0x7f060088
			public static int ButtonActionBarUpButton = 2131099784;

			// aapt resource value: 0x7f0600b0
			public static int ButtonStartDrive = 2131099824;

			// aapt resource value: 0x7f060033
			public static int ButtonToogleShowAdvanced = 2131099699;

			// aapt resource value: 0x7f06009d
			public static int CheckboxCar = 2131099805;

			// aapt resource value: 0x7f0600a2
			public static int CheckboxDrivingMode = 2131099810;

			// aapt resource value: 0x7f0600a4
			public static int CheckboxIncognitoRoute = 2131099812;

			// aapt resource value: 0x7f06007f
			public static int CoolantTemperatureFieldPickerButton = 2131099775;

			// aapt resource value: 0x7f060073
			public static int CustomFieldSelection_Description = 2131099763;

			// aapt resource value: 0x7f060074
			public static int CustomFieldSelection_FieldType = 2131099764;

			// aapt resource value: 0x7f060075
			public static int CustomFieldSelection_SelectedRadioButton = 2131099765;

			// aapt resource value: 0x7f060072
			public static int CustomFieldSelection_Title = 2131099762;

			// aapt resource value: 0x7f060071
			public static int DateTimeFieldPickerButton = 2131099761;

			// aapt resource value: 0x7f060097
			public static int DisabledFeaturesHelperText = 2131099799;

			// aapt resource value: 0x7f060077
			public static int DistanceFieldPickerButton = 2131099767;

			// aapt resource value: 0x7f0600a6
			public static int DrivePageConnectingContentText = 2131099814;

			// aapt resource value: 0x7f0600aa
			public static int DrivePageErrorStateListitemSelectDevice = 2131099818;

			// aapt resource value: 0x7f0600a9
			public static int DrivePageErrorStateListitemSelectRetry = 2131099817;

			// aapt resource value: 0x7f060098
			public static int DrivePageListItemAddCar = 2131099800;

			// aapt resource value: 0x7f060099
			public static int DrivePageListItemCar = 2131099801;

			// aapt resource value: 0x7f06009c
			public static int DrivePageListItemCarDescription = 2131099804;

			// aapt resource value: 0x7f06009b
			public static int DrivePageListItemCarName = 2131099803;

			// aapt resource value: 0x7f06009a
			public static int DrivePageListItemCarTitle = 2131099802;

			// aapt resource value: 0x7f06009e
			public static int DrivePageListItemDrivingMode = 2131099806;

			// aapt resource value: 0x7f0600a1
			public static int DrivePageListItemDrivingModeDescription = 2131099809;

			// aapt resource value: 0x7f0600a0
			public static int DrivePageListItemDrivingModeName = 2131099808;

			// aapt resource value: 0x7f06009f
			public static int DrivePageListItemDrivingModeTitle = 2131099807;

			// aapt resource value: 0x7f0600a3
			public static int DrivePageListItemIncognito = 2131099811;

			// aapt resource value: 0x7f0600ac
			public static int DrivePageStateConnected = 2131099820;

			// aapt resource value: 0x7f0600ad
			public static int DrivePageStateConnectedDeviceName = 2131099821;

			// aapt resource value: 0x7f0600a5
			public static int DrivePageStateConnecting = 2131099813;

			// aapt resource value: 0x7f0600a7
			public static int DrivePageStateError = 2131099815;

			// aapt resource value: 0x7f0600ab
			public static int DrivePageStateErrorConnectionGuide = 2131099819;

			// aapt resource value: 0x7f0600a8
			public static int DrivePageStateErrorRetryInSeconds = 2131099816;

			// aapt resource value: 0x7f0600af
			public static int DrivePageSyncStatusPercentage = 2131099823;

			// aapt resource value: 0x7f0600ae
			public static int DrivePageSyncStatusState = 2131099822;

			// aapt resource value: 0x7f060076
			public static int DrivingTimeFieldPickerButton = 2131099766;

			// aapt resource value: 0x7f060037
			public static int EditCarListItemEngineCapacityField = 2131099703;

			// aapt resource value: 0x7f060038
			public static int EditCarListItemEnginePowerField = 2131099704;

			// aapt resource value: 0x7f060030
			public static int EditCarListItemFuelType = 2131099696;

			// aapt resource value: 0x7f060032
			public static int EditCarListItemFuelTypeDescription = 2131099698;

			// aapt resource value: 0x7f060031
			public static int EditCarListItemFuelTypeTitle = 2131099697;

			// aapt resource value: 0x7f06002d
			public static int EditCarListItemMakeField = 2131099693;

			// aapt resource value: 0x7f06002e
			public static int EditCarListItemModelField = 2131099694;

			// aapt resource value: 0x7f060035
			public static int EditCarListItemPlateNumbersField = 2131099701;

			// aapt resource value: 0x7f060036
			public static int EditCarListItemVinNumberField = 2131099702;

			// aapt resource value: 0x7f06002f
			public static int EditCarListItemYearField = 2131099695;

			// aapt resource value: 0x7f0600b3
			public static int EmailText = 2131099827;

			// aapt resource value: 0x7f0600e4
			public static int EmptyState = 2131099876;

			// aapt resource value: 0x7f06008a
			public static int EmptyStateLinearLayout = 2131099786;

			// aapt resource value: 0x7f06007c
			public static int EngineLoadFieldPickerButton = 2131099772;

			// aapt resource value: 0x7f06007a
			public static int FuelConsumptionFieldPickerButton = 2131099770;

			// aapt resource value: 0x7f060070
			public static int GpsModeHelperText = 2131099760;

			// aapt resource value: 0x7f0600b6
			public static int ListItemCarManager = 2131099830;

			// aapt resource value: 0x7f0600b8
			public static int ListItemOverview = 2131099832;

			// aapt resource value: 0x7f0600b7
			public static int ListItemRecordings = 2131099831;

			// aapt resource value: 0x7f0600b9
			public static int ListItemSettings = 2131099833;

			// aapt resource value: 0x7f0600b5
			public static int ListItemSignIn = 2131099829;

			// aapt resource value: 0x7f060082
			public static int LongTermFuelTrimFieldPickerButton = 2131099778;

			// aapt resource value: 0x7f06008e
			public static int MRDefaultCar = 2131099790;

			// aapt resource value: 0x7f06008c
			public static int MRFirstLetter = 2131099788;

			// aapt resource value: 0x7f06008d
			public static int MRLetter = 2131099789;

			// aapt resource value: 0x7f06008f
			public static int MRPlateNumber = 2131099791;

			// aapt resource value: 0x7f060094
			public static int MainLinearLayout = 2131099796;

			// aapt resource value: 0x7f0600b2
			public static int NavigationDrawer = 2131099826;

			// aapt resource value: 0x7f0600e3
			public static int PhoneBookList = 2131099875;

			// aapt resource value: 0x7f0600e6
			public static int ProgressBar = 2131099878;

			// aapt resource value: 0x7f060039
			public static int ProgressBarFrameLayout = 2131099705;

			// aapt resource value: 0x7f060048
			public static int RPMFieldPickerButton = 2131099720;

			// aapt resource value: 0x7f06012e
			public static int SettingsListItemAlerts = 2131099950;

			// aapt resource value: 0x7f06012b
			public static int SettingsListItemLimitToWifi = 2131099947;

			// aapt resource value: 0x7f06012c
			public static int SettingsListItemLimitToWifiCheckBox = 2131099948;

			// aapt resource value: 0x7f06012a
			public static int SettingsListItemManageCars = 2131099946;

			// aapt resource value: 0x7f060128
			public static int SettingsListItemSignOut = 2131099944;

			// aapt resource value: 0x7f060129
			public static int SettingsListItemSignOutSubtitle = 2131099945;

			// aapt resource value: 0x7f060124
			public static int SettingsListItemUnits = 2131099940;

			// aapt resource value: 0x7f060126
			public static int SettingsListItemUnitsSubtitle = 2131099942;

			// aapt resource value: 0x7f060125
			public static int SettingsListItemUnitsTitle = 2131099941;

			// aapt resource value: 0x7f060127
			public static int SettingsListitemSignIn = 2131099943;

			// aapt resource value: 0x7f06012d
			public static int SettingsListitemVideoRecording = 2131099949;

			// aapt resource value: 0x7f060081
			public static int ShortTermFuelTrimFieldPickerButton = 2131099777;

			// aapt resource value: 0x7f060078
			public static int SpeedFieldPickerButton = 2131099768;

			// aapt resource value: 0x7f060079
			public static int SpeedGpsFieldPickerButton = 2131099769;

			// aapt resource value: 0x7f0600e5
			public static int SplashLayout = 2131099877;

			// aapt resource value: 0x7f06001b
			public static int TabCameraNormalState = 2131099675;

			// aapt resource value: 0x7f060012
			public static int TabChartNormalState = 2131099666;

			// aapt resource value: 0x7f060018
			public static int TabEcoDrivingNormalState = 2131099672;

			// aapt resource value: 0x7f06001a
			public static int TabWebViewNormalState = 2131099674;

			// aapt resource value: 0x7f060130
			public static int Text1 = 2131099952;

			// aapt resource value: 0x7f060131
			public static int Text2 = 2131099953;

			// aapt resource value: 0x7f06007b
			public static int ThrottlePositionFieldPickerButton = 2131099771;

			// aapt resource value: 0x7f0600e7
			public static int UpdateApp = 2131099879;

			// aapt resource value: 0x7f0600e8
			public static int UpdateAppButton = 2131099880;

			// aapt resource value: 0x7f0600b4
			public static int UserNotSignedHelperText = 2131099828;

			// aapt resource value: 0x7f060089
			public static int VehicleListView = 2131099785;

			// aapt resource value: 0x7f060080
			public static int VoltageFieldPickerButton = 2131099776;

			// aapt resource value: 0x7f06004c
			public static int acceleratorPedalPositionFieldPickerButton = 2131099724;

			// aapt resource value: 0x7f06003a
			public static int actionBarContentNormal = 2131099706;

			// aapt resource value: 0x7f06003c
			public static int actionBarContentSelection = 2131099708;

			// aapt resource value: 0x7f060001
			public static int actionBarHamburgerButton = 2131099649;

			// aapt resource value: 0x7f060029
			public static int actionLoader = 2131099689;

			// aapt resource value: 0x7f0600f0
			public static int adapterId_edittext = 2131099888;

			// aapt resource value: 0x7f060042
			public static int addContactButton = 2131099714;

			// aapt resource value: 0x7f06004d
			public static int airflowFieldPickerButton = 2131099725;

			// aapt resource value: 0x7f060106
			public static int averageAcceleratorPedalPositionUnit = 2131099910;

			// aapt resource value: 0x7f060105
			public static int averageAcceleratorPedalPositionValue = 2131099909;

			// aapt resource value: 0x7f06010c
			public static int averageAirflowUnit = 2131099916;

			// aapt resource value: 0x7f06010b
			public static int averageAirflowValue = 2131099915;

			// aapt resource value: 0x7f06010a
			public static int averageCoolantTemperatureUnit = 2131099914;

			// aapt resource value: 0x7f060109
			public static int averageCoolantTemperatureValue = 2131099913;

			// aapt resource value: 0x7f06010e
			public static int averageEngineLoadUnit = 2131099918;

			// aapt resource value: 0x7f06010d
			public static int averageEngineLoadValue = 2131099917;

			// aapt resource value: 0x7f060112
			public static int averageLongTermFuelTrimUnit = 2131099922;

			// aapt resource value: 0x7f060111
			public static int averageLongTermFuelTrimValue = 2131099921;

			// aapt resource value: 0x7f060104
			public static int averageRpmUnit = 2131099908;

			// aapt resource value: 0x7f060103
			public static int averageRpmValue = 2131099907;

			// aapt resource value: 0x7f060110
			public static int averageShortTermFuelTrimUnit = 2131099920;

			// aapt resource value: 0x7f06010f
			public static int averageShortTermFuelTrimValue = 2131099919;

			// aapt resource value: 0x7f060102
			public static int averageSpeedUnit = 2131099906;

			// aapt resource value: 0x7f060101
			public static int averageSpeedValue = 2131099905;

			// aapt resource value: 0x7f060108
			public static int averageThrottleUnit = 2131099912;

			// aapt resource value: 0x7f060107
			public static int averageThrottleValue = 2131099911;

			// aapt resource value: 0x7f060027
			public static int buttonActionBarCheck = 2131099687;

			// aapt resource value: 0x7f060026
			public static int buttonActionBarClose = 2131099686;

			// aapt resource value: 0x7f06003d
			public static int buttonActionBarCloseSelection = 2131099709;

			// aapt resource value: 0x7f06003e
			public static int buttonActionBarDelete = 2131099710;

			// aapt resource value: 0x7f06003b
			public static int buttonActionBarEdit = 2131099707;

			// aapt resource value: 0x7f0600f2
			public static int buttonActionBarUp = 2131099890;

			// aapt resource value: 0x7f060052
			public static int buttonActionBarUpButton = 2131099730;

			// aapt resource value: 0x7f06006d
			public static int buttonBreak = 2131099757;

			// aapt resource value: 0x7f06011f
			public static int buttonClose = 2131099935;

			// aapt resource value: 0x7f060053
			public static int buttonGoToSettings = 2131099731;

			// aapt resource value: 0x7f06006c
			public static int buttonIdle = 2131099756;

			// aapt resource value: 0x7f06006e
			public static int buttonVAcc = 2131099758;

			// aapt resource value: 0x7f06006f
			public static int buttonVBreak = 2131099759;

			// aapt resource value: 0x7f0600ba
			public static int button_actionbar_up = 2131099834;

			// aapt resource value: 0x7f0600bb
			public static int button_select_car = 2131099835;

			// aapt resource value: 0x7f06001c
			public static int cameraTextureView = 2131099676;

			// aapt resource value: 0x7f060021
			public static int carManager = 2131099681;

			// aapt resource value: 0x7f060092
			public static int centerMapReserveButton = 2131099794;

			// aapt resource value: 0x7f060003
			public static int centralFieldHeaderTextView = 2131099651;

			// aapt resource value: 0x7f060004
			public static int centralFieldKindTextView = 2131099652;

			// aapt resource value: 0x7f060005
			public static int centralFieldTextView = 2131099653;

			// aapt resource value: 0x7f060006
			public static int centralFieldUnityTextView = 2131099654;

			// aapt resource value: 0x7f060013
			public static int chartHeaderTextView = 2131099667;

			// aapt resource value: 0x7f060016
			public static int chartPlotView = 2131099670;

			// aapt resource value: 0x7f060017
			public static int chartQuickCallButton = 2131099671;

			// aapt resource value: 0x7f060015
			public static int chartUnitTextView = 2131099669;

			// aapt resource value: 0x7f060014
			public static int chartValueTextView = 2131099668;

			// aapt resource value: 0x7f060028
			public static int contactLstView = 2131099688;

			// aapt resource value: 0x7f060054
			public static int contactViewContactNameLabel = 2131099732;

			// aapt resource value: 0x7f060055
			public static int contactViewPhoneNumberLabel = 2131099733;

			// aapt resource value: 0x7f06003f
			public static int contactsListView = 2131099711;

			// aapt resource value: 0x7f060040
			public static int contactsSelectionListView = 2131099712;

			// aapt resource value: 0x7f06004e
			public static int coolantTemperatureFieldPickerButton = 2131099726;

			// aapt resource value: 0x7f060000
			public static int dashboard_activity_drawer_layout = 2131099648;

			// aapt resource value: 0x7f06001d
			public static int dashboard_activity_navigation_view = 2131099677;

			// aapt resource value: 0x7f060120
			public static int devices = 2131099936;

			// aapt resource value: 0x7f0600f9
			public static int distanceDrivenUnit = 2131099897;

			// aapt resource value: 0x7f0600f8
			public static int distanceDrivenValue = 2131099896;

			// aapt resource value: 0x7f060095
			public static int drawer_layout = 2131099797;

			// aapt resource value: 0x7f06012f
			public static int driverCodeEditText = 2131099951;

			// aapt resource value: 0x7f060019
			public static int ecoDrivingControl1 = 2131099673;

			// aapt resource value: 0x7f06006a
			public static int ecoView = 2131099754;

			// aapt resource value: 0x7f060069
			public static int eco_bar_average_value_bar = 2131099753;

			// aapt resource value: 0x7f060067
			public static int eco_bar_current_value_bar = 2131099751;

			// aapt resource value: 0x7f060068
			public static int eco_bar_current_value_line = 2131099752;

			// aapt resource value: 0x7f060066
			public static int eco_bar_exclamation_mark = 2131099750;

			// aapt resource value: 0x7f060058
			public static int eco_bar_image_view = 2131099736;

			// aapt resource value: 0x7f060064
			public static int eco_bar_rpm_number = 2131099748;

			// aapt resource value: 0x7f060065
			public static int eco_bar_rpm_unit = 2131099749;

			// aapt resource value: 0x7f060057
			public static int eco_counter_bar_table_layout = 2131099735;

			// aapt resource value: 0x7f060059
			public static int eco_counter_bar_text_view = 2131099737;

			// aapt resource value: 0x7f06005a
			public static int eco_counter_bar_timer_text_view = 2131099738;

			// aapt resource value: 0x7f06005b
			public static int eco_counter_bar_view = 2131099739;

			// aapt resource value: 0x7f06005e
			public static int eco_driving_control_engine_breakign_bar = 2131099742;

			// aapt resource value: 0x7f06005d
			public static int eco_driving_control_idle_bar = 2131099741;

			// aapt resource value: 0x7f06005c
			public static int eco_driving_control_rpm_bar = 2131099740;

			// aapt resource value: 0x7f06005f
			public static int eco_driving_control_sudden_acceleration_bar = 2131099743;

			// aapt resource value: 0x7f060060
			public static int eco_driving_control_sudden_breaking_bar = 2131099744;

			// aapt resource value: 0x7f060061
			public static int eco_indicator_bar_table_layout = 2131099745;

			// aapt resource value: 0x7f060062
			public static int eco_indicator_bar_text_view = 2131099746;

			// aapt resource value: 0x7f060063
			public static int eco_indicator_view = 2131099747;

			// aapt resource value: 0x7f06001e
			public static int email = 2131099678;

			// aapt resource value: 0x7f0600e9
			public static int email_edittext = 2131099881;

			// aapt resource value: 0x7f060121
			public static int empty = 2131099937;

			// aapt resource value: 0x7f060041
			public static int emptyState = 2131099713;

			// aapt resource value: 0x7f0600dd
			public static int emptystate_frameLayoutRoutes = 2131099869;

			// aapt resource value: 0x7f0600da
			public static int emptystate_linearLayoutStatistics = 2131099866;

			// aapt resource value: 0x7f0600df
			public static int emptystate_textViewErrors_currentHeader = 2131099871;

			// aapt resource value: 0x7f0600e1
			public static int emptystate_textViewErrors_rememberedHeader = 2131099873;

			// aapt resource value: 0x7f06004b
			public static int engineLoadFieldPickerButton = 2131099723;

			// aapt resource value: 0x7f060008
			public static int field1HeaderTextView = 2131099656;

			// aapt resource value: 0x7f060009
			public static int field1KindTextView = 2131099657;

			// aapt resource value: 0x7f06000a
			public static int field1TextView = 2131099658;

			// aapt resource value: 0x7f06000b
			public static int field1UnityTextView = 2131099659;

			// aapt resource value: 0x7f06000d
			public static int field2HeaderTextView = 2131099661;

			// aapt resource value: 0x7f06000e
			public static int field2KindTextView = 2131099662;

			// aapt resource value: 0x7f06000f
			public static int field2TextView = 2131099663;

			// aapt resource value: 0x7f060010
			public static int field2UnityTextView = 2131099664;

			// aapt resource value: 0x7f0600ee
			public static int firstName_edittext = 2131099886;

			// aapt resource value: 0x7f06011d
			public static int forgotPasswordLink = 2131099933;

			// aapt resource value: 0x7f060093
			public static int frameLayout_noGpsSignal = 2131099795;

			// aapt resource value: 0x7f0600fe
			public static int fuelAveragePerDistanceUnit = 2131099902;

			// aapt resource value: 0x7f0600fd
			public static int fuelAveragePerDistanceValue = 2131099901;

			// aapt resource value: 0x7f060100
			public static int fuelAveragePerTimeUnit = 2131099904;

			// aapt resource value: 0x7f0600ff
			public static int fuelAveragePerTimeValue = 2131099903;

			// aapt resource value: 0x7f0600fc
			public static int fuelConsumedUnit = 2131099900;

			// aapt resource value: 0x7f0600fb
			public static int fuelConsumedValue = 2131099899;

			// aapt resource value: 0x7f060049
			public static int fuelConsumptionFieldPickerButton = 2131099721;

			// aapt resource value: 0x7f060044
			public static int gpsModeHelperText = 2131099716;

			// aapt resource value: 0x7f0600ef
			public static int lastName_edittext = 2131099887;

			// aapt resource value: 0x7f060117
			public static int linearLayoutAboutPrivacyPolicy = 2131099927;

			// aapt resource value: 0x7f060116
			public static int linearLayoutAboutTermsOfUse = 2131099926;

			// aapt resource value: 0x7f060118
			public static int linearLayoutAboutThirdPartyNotice = 2131099928;

			// aapt resource value: 0x7f0600de
			public static int linearLayoutErrors = 2131099870;

			// aapt resource value: 0x7f060115
			public static int linearLayoutReview = 2131099925;

			// aapt resource value: 0x7f0600db
			public static int linearLayoutRoutes = 2131099867;

			// aapt resource value: 0x7f0600bd
			public static int linearLayoutStatistics = 2131099837;

			// aapt resource value: 0x7f060119
			public static int linearLayoutSupportPortal = 2131099929;

			// aapt resource value: 0x7f0600e0
			public static int listView_currentErrors = 2131099872;

			// aapt resource value: 0x7f0600e2
			public static int listView_rememberedErrors = 2131099874;

			// aapt resource value: 0x7f0600dc
			public static int list_frameLayoutRoutes = 2131099868;

			// aapt resource value: 0x7f0600be
			public static int list_frameLayoutStatistics = 2131099838;

			// aapt resource value: 0x7f060025
			public static int loaderFrameLayout = 2131099685;

			// aapt resource value: 0x7f060051
			public static int longTermFuelTrimFieldPickerButton = 2131099729;

			// aapt resource value: 0x7f060091
			public static int mapIsSmallButton = 2131099793;

			// aapt resource value: 0x7f060056
			public static int name = 2131099734;

			// aapt resource value: 0x7f06011e
			public static int needAccountLink = 2131099934;

			// aapt resource value: 0x7f0600ea
			public static int next_button = 2131099882;

			// aapt resource value: 0x7f060023
			public static int overview = 2131099683;

			// aapt resource value: 0x7f0600f3
			public static int pageTitle = 2131099891;

			// aapt resource value: 0x7f06011c
			public static int password = 2131099932;

			// aapt resource value: 0x7f060043
			public static int phoneBookButton = 2131099715;

			// aapt resource value: 0x7f0600eb
			public static int progressBarFrameLayout = 2131099883;

			// aapt resource value: 0x7f060002
			public static int quickViewLargeField = 2131099650;

			// aapt resource value: 0x7f060007
			public static int quickViewSmallField1 = 2131099655;

			// aapt resource value: 0x7f06000c
			public static int quickViewSmallField2 = 2131099660;

			// aapt resource value: 0x7f060046
			public static int radioChecked = 2131099718;

			// aapt resource value: 0x7f060022
			public static int recordings = 2131099682;

			// aapt resource value: 0x7f06011b
			public static int registerButton = 2131099931;

			// aapt resource value: 0x7f0600ed
			public static int registerForm = 2131099885;

			// aapt resource value: 0x7f0600f1
			public static int registerSuccess = 2131099889;

			// aapt resource value: 0x7f0600f6
			public static int routeEndDate = 2131099894;

			// aapt resource value: 0x7f0600f7
			public static int routeEndTime = 2131099895;

			// aapt resource value: 0x7f0600f4
			public static int routeStartDate = 2131099892;

			// aapt resource value: 0x7f0600f5
			public static int routeStartTime = 2131099893;

			// aapt resource value: 0x7f060087
			public static int route_subtitle = 2131099783;

			// aapt resource value: 0x7f060086
			public static int route_title = 2131099782;

			// aapt resource value: 0x7f06006b
			public static int seekBarRpm = 2131099755;

			// aapt resource value: 0x7f060024
			public static int settings = 2131099684;

			// aapt resource value: 0x7f060050
			public static int shortTermFuelTrimFieldPickerButton = 2131099728;

			// aapt resource value: 0x7f060020
			public static int signIn = 2131099680;

			// aapt resource value: 0x7f06011a
			public static int signInButton = 2131099930;

			// aapt resource value: 0x7f0600ec
			public static int sign_in_button = 2131099884;

			// aapt resource value: 0x7f060045
			public static int speedFieldPickerButton = 2131099717;

			// aapt resource value: 0x7f060047
			public static int speedGpsFieldPickerButton = 2131099719;

			// aapt resource value: 0x7f060011
			public static int tabHost = 2131099665;

			// aapt resource value: 0x7f060133
			public static int tabIcon = 2131099955;

			// aapt resource value: 0x7f060132
			public static int tab_header_displayname = 2131099954;

			// aapt resource value: 0x7f0600bc
			public static int tabhost = 2131099836;

			// aapt resource value: 0x7f060113
			public static int textViewAboutApplicationName = 2131099923;

			// aapt resource value: 0x7f060114
			public static int textViewAboutApplicationVersion = 2131099924;

			// aapt resource value: 0x7f0600cd
			public static int textViewAverageAcceleratorPedalPositionUnit = 2131099853;

			// aapt resource value: 0x7f0600cc
			public static int textViewAverageAcceleratorPedalPositionValue = 2131099852;

			// aapt resource value: 0x7f0600d3
			public static int textViewAverageAirflowUnit = 2131099859;

			// aapt resource value: 0x7f0600d2
			public static int textViewAverageAirflowValue = 2131099858;

			// aapt resource value: 0x7f0600d1
			public static int textViewAverageCoolantTemperatureUnit = 2131099857;

			// aapt resource value: 0x7f0600d0
			public static int textViewAverageCoolantTemperatureValue = 2131099856;

			// aapt resource value: 0x7f0600d5
			public static int textViewAverageEngineLoadUnit = 2131099861;

			// aapt resource value: 0x7f0600d4
			public static int textViewAverageEngineLoadValue = 2131099860;

			// aapt resource value: 0x7f0600d9
			public static int textViewAverageLongTermFuelTrimUnit = 2131099865;

			// aapt resource value: 0x7f0600d8
			public static int textViewAverageLongTermFuelTrimValue = 2131099864;

			// aapt resource value: 0x7f0600cb
			public static int textViewAverageRpmUnit = 2131099851;

			// aapt resource value: 0x7f0600ca
			public static int textViewAverageRpmValue = 2131099850;

			// aapt resource value: 0x7f0600d7
			public static int textViewAverageShortTermFuelTrimUnit = 2131099863;

			// aapt resource value: 0x7f0600d6
			public static int textViewAverageShortTermFuelTrimValue = 2131099862;

			// aapt resource value: 0x7f0600c9
			public static int textViewAverageSpeedUnit = 2131099849;

			// aapt resource value: 0x7f0600c8
			public static int textViewAverageSpeedValue = 2131099848;

			// aapt resource value: 0x7f0600cf
			public static int textViewAverageThrottleUnit = 2131099855;

			// aapt resource value: 0x7f0600ce
			public static int textViewAverageThrottleValue = 2131099854;

			// aapt resource value: 0x7f0600c0
			public static int textViewDistanceDrivenUnit = 2131099840;

			// aapt resource value: 0x7f0600bf
			public static int textViewDistanceDrivenValue = 2131099839;

			// aapt resource value: 0x7f0600c1
			public static int textViewDrivenTime = 2131099841;

			// aapt resource value: 0x7f0600c5
			public static int textViewFuelConsumedPerDistanceUnit = 2131099845;

			// aapt resource value: 0x7f0600c4
			public static int textViewFuelConsumedPerDistanceValue = 2131099844;

			// aapt resource value: 0x7f0600c7
			public static int textViewFuelConsumedPerTimeUnit = 2131099847;

			// aapt resource value: 0x7f0600c6
			public static int textViewFuelConsumedPerTimeValue = 2131099846;

			// aapt resource value: 0x7f0600c3
			public static int textViewFuelConsumedUnit = 2131099843;

			// aapt resource value: 0x7f0600c2
			public static int textViewFuelConsumedValue = 2131099842;

			// aapt resource value: 0x7f060083
			public static int textView_errorCode = 2131099779;

			// aapt resource value: 0x7f060085
			public static int textView_errorDescription = 2131099781;

			// aapt resource value: 0x7f060084
			public static int textView_errorTimestamp = 2131099780;

			// aapt resource value: 0x7f06004a
			public static int throttlePositionFieldPickerButton = 2131099722;

			// aapt resource value: 0x7f0600fa
			public static int timeDriven = 2131099898;

			// aapt resource value: 0x7f06001f
			public static int user_not_signed_helper_text = 2131099679;

			// aapt resource value: 0x7f06004f
			public static int voltageFieldPickerButton = 2131099727;

			// aapt resource value: 0x7f060090
			public static int webview = 2131099792;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Layout
		{

			// aapt resource value: 0x7f030000
			public static int activity_dashboard = 2130903040;

			// aapt resource value: 0x7f030001
			public static int AddContacts = 2130903041;

			// aapt resource value: 0x7f030002
			public static int AddVehicle = 2130903042;

			// aapt resource value: 0x7f030003
			public static int CallPage = 2130903043;

			// aapt resource value: 0x7f030004
			public static int ChartPicker = 2130903044;

			// aapt resource value: 0x7f030005
			public static int ConnectionGuide = 2130903045;

			// aapt resource value: 0x7f030006
			public static int ContactViewTemplate = 2130903046;

			// aapt resource value: 0x7f030007
			public static int DeviceItem = 2130903047;

			// aapt resource value: 0x7f030008
			public static int EcoCounterBar = 2130903048;

			// aapt resource value: 0x7f030009
			public static int EcoDrivingControl = 2130903049;

			// aapt resource value: 0x7f03000a
			public static int EcoIndicatorBar = 2130903050;

			// aapt resource value: 0x7f03000b
			public static int EcoStandardBar = 2130903051;

			// aapt resource value: 0x7f03000c
			public static int ExampleEcoControl = 2130903052;

			// aapt resource value: 0x7f03000d
			public static int FieldPicker = 2130903053;

			// aapt resource value: 0x7f03000e
			public static int itemview_overview_errors = 2130903054;

			// aapt resource value: 0x7f03000f
			public static int itemview_overview_routes = 2130903055;

			// aapt resource value: 0x7f030010
			public static int ManageVehicles = 2130903056;

			// aapt resource value: 0x7f030011
			public static int ManageVehiclesRow = 2130903057;

			// aapt resource value: 0x7f030012
			public static int MapControlNative = 2130903058;

			// aapt resource value: 0x7f030013
			public static int MapLayout = 2130903059;

			// aapt resource value: 0x7f030014
			public static int NewRouteLayout = 2130903060;

			// aapt resource value: 0x7f030015
			public static int page_overview = 2130903061;

			// aapt resource value: 0x7f030016
			public static int PhoneBook = 2130903062;

			// aapt resource value: 0x7f030017
			public static int PostSplash = 2130903063;

			// aapt resource value: 0x7f030018
			public static int RecoveryLayout = 2130903064;

			// aapt resource value: 0x7f030019
			public static int RecoverySuccessLayout = 2130903065;

			// aapt resource value: 0x7f03001a
			public static int RegisterMPLayout = 2130903066;

			// aapt resource value: 0x7f03001b
			public static int RegisterSuccessLayout = 2130903067;

			// aapt resource value: 0x7f03001c
			public static int RouteDetails = 2130903068;

			// aapt resource value: 0x7f03001d
			public static int screen_about = 2130903069;

			// aapt resource value: 0x7f03001e
			public static int screen_setup = 2130903070;

			// aapt resource value: 0x7f03001f
			public static int screen_signinB2C = 2130903071;

			// aapt resource value: 0x7f030020
			public static int SelectDevice = 2130903072;

			// aapt resource value: 0x7f030021
			public static int SettingsPage = 2130903073;

			// aapt resource value: 0x7f030022
			public static int SignInB2BView = 2130903074;

			// aapt resource value: 0x7f030023
			public static int SimpleTwoRowText = 2130903075;

			// aapt resource value: 0x7f030024
			public static int tab_header = 2130903076;

			// aapt resource value: 0x7f030025
			public static int tabhost_widget = 2130903077;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class String
		{

			// aapt resource value: 0x7f040002
			public static int errorsTabTitle = 2130968578;

			// aapt resource value: 0x7f040001
			public static int routesTabTitle = 2130968577;

			// aapt resource value: 0x7f040000
			public static int statisticsTabTitle = 2130968576;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}

		public partial class Styleable
		{

			public static int[] EcoCounterBar = new int[] {
				2130771987, 2130771988, 2130771989};

			// aapt resource value: 1
			public static int EcoCounterBar_eco_counter_bar_list_icon_disabled = 1;

			// aapt resource value: 0
			public static int EcoCounterBar_eco_counter_bar_list_icon_enabled = 0;

			// aapt resource value: 2
			public static int EcoCounterBar_eco_counter_bar_list_name = 2;

			public static int[] EcoDrivingControl = new int[] {
				2130771968, 2130771969, 2130771970, 2130771971, 2130771972, 2130771973, 2130771974, 2130771975};

			// aapt resource value: 7
			public static int EcoDrivingControl_eco_driving_control_engineBreaking_enabled = 7;

			// aapt resource value: 5
			public static int EcoDrivingControl_eco_driving_control_engine_breaking_timer = 5;

			// aapt resource value: 6
			public static int EcoDrivingControl_eco_driving_control_idle_enabled = 6;

			// aapt resource value: 4
			public static int EcoDrivingControl_eco_driving_control_idle_timer = 4;

			// aapt resource value: 2
			public static int EcoDrivingControl_eco_driving_control_rpm = 2;

			// aapt resource value: 1
			public static int EcoDrivingControl_eco_driving_control_rpm_average = 1;

			// aapt resource value: 0
			public static int EcoDrivingControl_eco_driving_control_rpm_optimum = 0;

			// aapt resource value: 3
			public static int EcoDrivingControl_eco_driving_control_rpm_stringed = 3;

			public static int[] EcoIndicatorBar = new int[] {
				2130771984, 2130771985, 2130771986};

			// aapt resource value: 1
			public static int EcoIndicatorBar_eco_indicator_bar_list_icon_disabled = 1;

			// aapt resource value: 0
			public static int EcoIndicatorBar_eco_indicator_bar_list_icon_enabled = 0;

			// aapt resource value: 2
			public static int EcoIndicatorBar_eco_indicator_bar_list_name = 2;

			public static int[] EcoStandardBar = new int[] {
				2130771976, 2130771977, 2130771978, 2130771979, 2130771980, 2130771981, 2130771982, 2130771983};

			// aapt resource value: 0
			public static int EcoStandardBar_eco_standard_bar_average_line_value = 0;

			// aapt resource value: 3
			public static int EcoStandardBar_eco_standard_bar_average_value = 3;

			// aapt resource value: 7
			public static int EcoStandardBar_eco_standard_bar_full_mode = 7;

			// aapt resource value: 5
			public static int EcoStandardBar_eco_standard_bar_icon_over_limit = 5;

			// aapt resource value: 6
			public static int EcoStandardBar_eco_standard_bar_icon_under_limit = 6;

			// aapt resource value: 1
			public static int EcoStandardBar_eco_standard_bar_value = 1;

			// aapt resource value: 2
			public static int EcoStandardBar_eco_standard_bar_value_stringed = 2;

			// aapt resource value: 4
			public static int EcoStandardBar_eco_standard_bar_value_unit = 4;

			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591

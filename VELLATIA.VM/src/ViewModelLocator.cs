/*
 * Builds the app's object graph in the process-wide MvvmLight SimpleIoc container and exposes
 * every view model as a property for bindings. The parameterless constructor runs registration,
 * then setup, then splash preloading, in that order. The bool overload only registers the
 * services. Setup relies on registration having already run: it resolves the OBD manager, route
 * manager, GPS interpreter and data-sending controller and links them by hand. It then picks
 * camera and OBD implementations by platform and mock state. Every property resolves through
 * ServiceLocator.Current, and SimpleIoc caches the default instance per type, so repeated reads
 * return the same object.
 */
using System;
using System.Linq;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Services;
using VELLATIA.BL.Interfaces;
using VELLATIA.Adapters;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Static;
using VELLATIA.BL.StubsTemporary;
using VELLATIA.BL.Mocks;
using VELLATIA.Models;

namespace VELLATIA.VM
{
	/// <summary>
	/// This class contains static references to all the view models in the
	/// application and provides an entry point for the bindings.
	/// </summary>
	public class ViewModelLocator
	{
		/// <summary>
		/// The order is required. SetupClasses resolves services registered in RegisterClasses, and
		/// InitializeOnSplash reads Start and Main, which SetupClasses registers.
		/// </summary>
		public ViewModelLocator()
		{
			RegisterClasses ();
			SetupClasses ();
			InitializeOnSplash ();
		}

		/// <summary>
		/// The argument's value is never read; choosing this overload is what limits construction
		/// to the service registrations. OBD, camera and view model registrations are not made on
		/// this path.
		/// </summary>
		public ViewModelLocator(bool synchronizationClassesOnly)
		{
			RegisterClasses ();
		}

		/// <summary>
		/// Regiesters classes used regardless of tracker debugging state
		/// </summary>
		private void RegisterClasses()
		{
			// Points ServiceLocator.Current at the SimpleIoc container, so every view model
			// property below resolves from the same registrations.
			ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator());

			//register by application model
			if(ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
			{
				// B2B and B2C each get their own connector and authorization provider. For any
				// other application model, neither interface is registered here.
				SimpleIoc.Default.Register<IInstanceApiConnector, B2BApiConnector>();
				SimpleIoc.Default.Register<IUserAuthorizationProvider, B2BUserAuthorizationProvider>();
			}
			else if(ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
			{
				SimpleIoc.Default.Register<IInstanceApiConnector, B2CApiConnector>();
				SimpleIoc.Default.Register<IUserAuthorizationProvider, B2CUserAuthorizationProvider>();
			}

			//business logic
			SimpleIoc.Default.Register<ICommonApiConnector, CommonApiConnector>();
			// All registrations go into the static SimpleIoc.Default, so constructing a second
			// locator registers into the same container again.
			SimpleIoc.Default.Register<IVehicleDataProvider, VehicleDataProvider>();
			SimpleIoc.Default.Register<IDriverAveragesProvider, DriverAveragesProvider>();
			SimpleIoc.Default.Register<IAlertsProvider, AlertsProvider>();
			SimpleIoc.Default.Register<ISettings, Settings>();
			SimpleIoc.Default.Register<ISignalRAdapter, SignalRAdapter>();
			SimpleIoc.Default.Register<IMessageBox, MessageBox>();
			SimpleIoc.Default.Register<INavigation, Navigation>();

			SimpleIoc.Default.Register<IOBDManager, OBDManager>();
			SimpleIoc.Default.Register<IFuelConsumptionProvider, FuelConsumptionProvider>();

			SimpleIoc.Default.Register<IEngineBrakingDetector, EngineBrakingDetector>();
			SimpleIoc.Default.Register<ISuddenBrakingDetector, SuddenBrakingDetector>();
			SimpleIoc.Default.Register<ISuddenAccelerationDetector, SuddenAccelerationDetector>();
			SimpleIoc.Default.Register<IEcoDrivingProvider, EcoDrivingProvider>();
			SimpleIoc.Default.Register<IFuelBurntProvider, FuelBurntProvider>();

			SimpleIoc.Default.Register<IDataSendingController, DataSendingController>();

			SimpleIoc.Default.Register<IFullDataQueueService, FullDataQueueService>();

			SimpleIoc.Default.Register<IGpsInterpreter, GpsInterpreter>();
			SimpleIoc.Default.Register<IRouteManager, RouteManager>();
			SimpleIoc.Default.Register<IVideoBrowser, VideoBrowser> ();
			SimpleIoc.Default.Register<IRemainingDataSynchronizer, RemainingDataSynchronizer> ();

			// The two closed generic queue types are distinct service types, so each gets its own
			// registration and its own instance.
			SimpleIoc.Default.Register<ICommandQueue<CameraManagerAction>, CommandQueue<CameraManagerAction>> ();
			SimpleIoc.Default.Register<ICommandQueue<SynchronizationAction>, CommandQueue<SynchronizationAction>> ();

			SimpleIoc.Default.Register<IOxyPlotChart, OxyPlotChart>();
			SimpleIoc.Default.Register<IAppFlowProvider, AppFlowProvider>();
			SimpleIoc.Default.Register<IBatteryInterpreter, BatteryInterpreter>();

			//view data
			SimpleIoc.Default.Register<IViewDataConverter, ViewDataConverter>();
			SimpleIoc.Default.Register<IViewDataCustomFields, ViewDataCustomFields>();
			SimpleIoc.Default.Register<IViewDataDriverAverages, ViewDataDriverAverages>();
			SimpleIoc.Default.Register<IViewDataProvider, ViewDataProvider>();

			SimpleIoc.Default.Register<ISkobblerHtmlGenerator, SkobblerHtmlGenerator>();

			SimpleIoc.Default.Register<IEngineIdleDetector, EngineIdleDetector>();
			SimpleIoc.Default.Register<IZipper, Zipper>();
			SimpleIoc.Default.Register<ILogger, Logger>();
			SimpleIoc.Default.Register<ISASynchronizer, SASynchronizer>();

			SimpleIoc.Default.Register<IApplicationUnitsConverter, ApplicationUnitsConverter>();

			SimpleIoc.Default.Register<INestedTrie, NestedTrie>();
			SimpleIoc.Default.Register<IAvailableTrieListProvider, AvailableVehiclesTrieProvider>();
			SimpleIoc.Default.Register<ISignalRConnectionEstablisher, SignalRConnectionEstablisher>();
			SimpleIoc.Default.Register<IErrorCodesHandler, ErrorCodesHandler>();

			SimpleIoc.Default.Register<ISignalRLocationProvider, SignalRLocationProvider>();
			SimpleIoc.Default.Register<IAttachedDeviceDisconnectHandler, ObdDisconnectHandler>();

			SimpleIoc.Default.Register<IPackageFileQueue, PackageFileQueue>();

			SimpleIoc.Default.Register<IPhoneManager, PhoneManager> ();

			SimpleIoc.Default.Register<IValueFormatter, ValueFormatter>();

			SimpleIoc.Default.Register<IInsightsManager, InsightsManager>();

			SimpleIoc.Default.Register<IApplicationVersionComparer, ApplicationVersionComparer>();

			// This is the only resolve in RegisterClasses, so the device-data provider is first
			// constructed here. The id lands in GlobalVariables for both constructors.
			GlobalVariables.UniqueDeviceId = SimpleIoc.Default.GetInstance<IDeviceDataProvider> ().GetUniqueDeviceId(); //requires initialized view data (mode)
		}



		/// <summary>
		/// Must run after RegisterClasses because it resolves IOBDManager, IRouteManager,
		/// IGpsInterpreter and IDataSendingController from the container.
		/// </summary>
		private void SetupClasses()
		{
			//register and initalize OBD Manager logic
			if(!GlobalVariables.AreMocksAllowed)
			{
				// When mocks are not allowed, the real OBD connection, interpreter, transmission
				// and Bluetooth classes are always used.
				StaticClasses.Logger.Append ("[ViewModelLocator] registering release classes");
				SimpleIoc.Default.Register<IAutomaticConnectionProvider, AutomaticConnectionProvider>();
				SimpleIoc.Default.Register<IDataInterpreter, OBDDataInterpreter>();
				SimpleIoc.Default.Register<IOBDTransmission, OBDTransmission>();
				SimpleIoc.Default.Register<IBluetoothConnection, BluetoothConnection>();
			} else
			{
				// With mocks allowed, the hard-coded state below picks one of four registration
				// sets. As set to NoMock, it registers the same real classes as the branch above.
				StaticClasses.Logger.Append ("[ViewModelLocator] registering debug classes");
				//SELECT STATE
				var state = OBDMockState.NoMock;

				// Changing the state swaps implementations. For example, OBDMockSimple replaces
				// the interpreter, connection provider and transmission with mocks but keeps the
				// real Bluetooth connection.
				if (state == OBDMockState.NoMock)
				{
					SimpleIoc.Default.Register<IAutomaticConnectionProvider, AutomaticConnectionProvider>();
					SimpleIoc.Default.Register<IDataInterpreter, OBDDataInterpreter>();
					SimpleIoc.Default.Register<IOBDTransmission, OBDTransmission>();
					SimpleIoc.Default.Register<IBluetoothConnection, BluetoothConnection>();
				} 
				else if (state == OBDMockState.OBDMockSimple)
				{
					// The simple and log-based mock sets differ only in the data interpreter
					// class.
					SimpleIoc.Default.Register<IDataInterpreter, MockDataInterpreter>();
					SimpleIoc.Default.Register<IAutomaticConnectionProvider, MockAutomaticConnectionProvider>();
					SimpleIoc.Default.Register<IOBDTransmission, MockOBDTransmission> ();
					SimpleIoc.Default.Register<IBluetoothConnection, BluetoothConnection>();
				} 
				else if (state == OBDMockState.OBDMockLogBased)
				{
					SimpleIoc.Default.Register<IDataInterpreter, MockDataInterpreterLogInput>();
					SimpleIoc.Default.Register<IAutomaticConnectionProvider, MockAutomaticConnectionProvider>();
					SimpleIoc.Default.Register<IOBDTransmission, MockOBDTransmission> ();
					SimpleIoc.Default.Register<IBluetoothConnection, BluetoothConnection>();
				} 
				else if (state == OBDMockState.SAMock)
				{
					// SAMock keeps the real OBD classes and replaces only the Bluetooth
					// connection.
					SimpleIoc.Default.Register<IAutomaticConnectionProvider, AutomaticConnectionProvider>();
					SimpleIoc.Default.Register<IBluetoothConnection, SAMockBluetoothConnection>();
					SimpleIoc.Default.Register<IDataInterpreter, OBDDataInterpreter>();
					SimpleIoc.Default.Register<IOBDTransmission, OBDTransmission>();
				} 
			}

			// Resolving here creates the OBD manager once. The container's cached instance is then
			// handed to the attached device, the sending controller and the route manager.
			var obdManager = SimpleIoc.Default.GetInstance <IOBDManager>();

			// The attached device is constructed and initialized by hand before registration,
			// outside the container.
			var attachedDevice = new AttachedDeviceTransmission ();
			attachedDevice.Initalize (obdManager); //new devices must be engaged as transmitted according to their type here
			// Registering a factory that returns the captured object makes every resolve of
			// IAttachedDeviceTransmission yield this already-initialized instance.
			SimpleIoc.Default.Register<IAttachedDeviceTransmission>( () =>  attachedDevice );

			// Resolved only to run its constructor; the container keeps the instance and the
			// return value is discarded.
			SimpleIoc.Default.GetInstance<IAttachedDeviceDisconnectHandler>(); //constructor engages handling

			var rm = SimpleIoc.Default.GetInstance <IRouteManager>();
			var gpsi = SimpleIoc.Default.GetInstance <IGpsInterpreter>();

			// These links are set through UpdateReferences calls rather than by the container. The
			// route manager is called twice, once with the GPS interpreter and once with the OBD
			// manager.
			SimpleIoc.Default.GetInstance<IDataSendingController> ().UpdateReferences (obdManager);
			rm.UpdateReferences (gpsi);
			rm.UpdateReferences (obdManager);


			//set up camera for appropriate platform
			if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8) {
				// Two classes named CameraManagerStub exist in the imported namespaces, so each is
				// written fully qualified. WP8 gets the StubsTemporary one.
				SimpleIoc.Default.Register<ICameraManager, VELLATIA.BL.StubsTemporary.CameraManagerStub> ();
			} 
			else if (GlobalVariables.CurrentPlatform == MobilePlatform.Android) {
				// Android gets the BL.Classes stub; every other platform falls through to the real
				// CameraManager.
				SimpleIoc.Default.Register<ICameraManager, VELLATIA.BL.Classes.CameraManagerStub> ();
			} 
			else {
				SimpleIoc.Default.Register<ICameraManager, CameraManager> ();
			}

			//setup view models
			SimpleIoc.Default.Register<StartViewModel>();
			// Concrete view models are registered without interfaces. SimpleIoc constructs each
			// one on first resolve, filling constructor parameters from the registrations above.
			SimpleIoc.Default.Register<SetupViewModel>();
			SimpleIoc.Default.Register<SignInViewModel>();
			SimpleIoc.Default.Register<RegisterViewModel>();
			SimpleIoc.Default.Register<RegisterViewModelMP>();
			SimpleIoc.Default.Register<RecoveryViewModel>();
			SimpleIoc.Default.Register<SelectVehicleViewModel>();
			SimpleIoc.Default.Register<MainViewModel>();
			SimpleIoc.Default.Register<AddEditVehicleViewModel>();
			SimpleIoc.Default.Register<NavigationBarViewModel>();
			SimpleIoc.Default.Register<ChartPickerViewModel>();
			SimpleIoc.Default.Register<FieldPickerViewModel>();
			SimpleIoc.Default.Register<OverviewViewModel>();
			SimpleIoc.Default.Register<OverviewViewModelObsolete>();
			SimpleIoc.Default.Register<FullMenuViewModel>();
			SimpleIoc.Default.Register<SettingsAccountViewModel>();
			SimpleIoc.Default.Register<CallViewModel>();
			// Its constructor takes ICameraManager, which is registered above according to the
			// platform.
			SimpleIoc.Default.Register<VideoPreviewViewModel>();
			SimpleIoc.Default.Register<RecordingManagerViewModel> ();
			SimpleIoc.Default.Register<MapViewModel> ();
			SimpleIoc.Default.Register<MultipleDevicesViewModel> ();
			SimpleIoc.Default.Register<EcoDrivingControlViewModel> ();
			SimpleIoc.Default.Register<CameraViewModel> ();
			SimpleIoc.Default.Register<AddContactsViewModel>();
			SimpleIoc.Default.Register<TripDetailsViewModel>();
			SimpleIoc.Default.Register<PostSplashViewModel>();

			//InitalizeInsights
		if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8) {
			// Insights is started from setup only on WP8.
			InitalizeInsights ();
		}
	}

		/// <summary>
		/// Public and static, so it can also be called outside the locator's own setup.
		/// </summary>
		public static void InitalizeInsights()
		{

			// With a debugger attached, it logs the reason and returns without initializing.
			if (System.Diagnostics.Debugger.IsAttached)
			{
				StaticClasses.Logger.Append ("[ViewModelLocator] Insights not initalizing, debugger is attached");
				return;
			}

			// Logging before and after means a missing success line shows that Initalize did not
			// return normally.
			StaticClasses.Logger.Append ("[ViewModelLocator] Initalizing insights");
			StaticClasses.Insights.Initalize();
			StaticClasses.Logger.Append ("[ViewModelLocator] Initalizing insights succeeded");
		}

		/// <summary>
		/// Each of these properties needs the locator provider set in RegisterClasses. It returns
		/// the container's cached instance, created on first read.
		/// </summary>
		public MultipleDevicesViewModel MultipleDevices { get { return ServiceLocator.Current.GetInstance<MultipleDevicesViewModel>();}}

		public MapViewModel Map { get { return ServiceLocator.Current.GetInstance<MapViewModel>();}}
		
		public RecordingManagerViewModel RecordingManager { get { return ServiceLocator.Current.GetInstance<RecordingManagerViewModel>();}}
		public CameraViewModel CameraControl { get { return ServiceLocator.Current.GetInstance<CameraViewModel>();}}
		public VideoPreviewViewModel VideoPreview { get { return ServiceLocator.Current.GetInstance<VideoPreviewViewModel>();}}

		public SettingsAccountViewModel SettingsAccount { get { return ServiceLocator.Current.GetInstance<SettingsAccountViewModel>();}}

		public FullMenuViewModel FullMenu { get { return ServiceLocator.Current.GetInstance<FullMenuViewModel>();}}

		public ChartPickerViewModel ChartPicker { get { return ServiceLocator.Current.GetInstance<ChartPickerViewModel>();}}
		public FieldPickerViewModel FieldPicker { get { return ServiceLocator.Current.GetInstance<FieldPickerViewModel>();}}

		public NavigationBarViewModel NavigationBar { get { return ServiceLocator.Current.GetInstance<NavigationBarViewModel>();}}

		/// <summary>
		/// Gets the Start property.
		/// </summary>
		public StartViewModel Start
		{
			get
			{
				// Any resolution exception is passed on to the caller.
				try
				{
					return ServiceLocator.Current.GetInstance<StartViewModel>();
				}
				catch(Exception e)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Gets the Setup property.
		/// </summary>
		public SetupViewModel Setup
		{
			get {
				return ServiceLocator.Current.GetInstance<SetupViewModel>();
			}
		}

		/// <summary>
		/// Gets the SignIn property.
		/// </summary>
		public SignInViewModel SignIn
		{
			get
			{
				return ServiceLocator.Current.GetInstance<SignInViewModel>();
			}
		}

		/// <summary>
		/// Gets the Register property.
		/// </summary>
		public RegisterViewModel Register
		{
			get
			{
				return ServiceLocator.Current.GetInstance<RegisterViewModel>();
			}
		}

		public RegisterViewModelMP RegisterMP
		{
			get
			{
				return ServiceLocator.Current.GetInstance<RegisterViewModelMP>();
			}
		}

		/// <summary>
		/// Gets the Recovery property.
		/// </summary>
		public RecoveryViewModel Recovery
		{
			get
			{
				return ServiceLocator.Current.GetInstance<RecoveryViewModel>();
			}
		}

		/// <summary>
		/// Gets the SelectVehicle property.
		/// </summary>
		public SelectVehicleViewModel SelectVehicle
		{
			get
			{
				return ServiceLocator.Current.GetInstance<SelectVehicleViewModel>();
			}
		}

		/// <summary>
		/// Gets the Main property.
		/// </summary>
		public MainViewModel Main
		{
			get
			{
				return ServiceLocator.Current.GetInstance<MainViewModel>();
			}
		}

		public AddEditVehicleViewModel AddEditVehicle
		{
			get
			{
				return ServiceLocator.Current.GetInstance<AddEditVehicleViewModel>();
			}
		}

		/// <summary>
		/// Overview and OverviewObsolete are separate registrations, so they resolve to separate
		/// instances.
		/// </summary>
		public OverviewViewModel Overview
		{
			get
			{
				return ServiceLocator.Current.GetInstance<OverviewViewModel>();
			}
		}

		public OverviewViewModelObsolete OverviewObsolete
		{
			get
			{
				return ServiceLocator.Current.GetInstance<OverviewViewModelObsolete>();
			}
		}

		public CallViewModel Call
		{
			get
			{
				return ServiceLocator.Current.GetInstance<CallViewModel>();
			}
		}

		public EcoDrivingControlViewModel EcoDrivingControl
		{
			get 
			{
				return ServiceLocator.Current.GetInstance<EcoDrivingControlViewModel>();
			}
		}

		public AddContactsViewModel AddContacts
		{
			get 
			{
				return ServiceLocator.Current.GetInstance<AddContactsViewModel>();
			}
		}

		public TripDetailsViewModel TripDetails
		{
			get 
			{
				return ServiceLocator.Current.GetInstance<TripDetailsViewModel>();
			}
		}

		public PostSplashViewModel PostSplash
		{
			get 
			{
				return ServiceLocator.Current.GetInstance<PostSplashViewModel>();
			}
		}

		public static void Cleanup()
		{
		}

		/// <summary>
		/// On WP8 and Android, reading Start and Main forces both view models to be constructed
		/// while the locator is built; the values are discarded. On other platforms, they are first
		/// built when a binding reads them.
		/// </summary>
		private void InitializeOnSplash()
		{
			if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8 || GlobalVariables.CurrentPlatform == MobilePlatform.Android)
			{
				var init = Start;
				var init2 = Main;
			}
		}

		/// <summary>
		/// The mock choices used by the hard-coded state in SetupClasses; each value selects one
		/// registration set there.
		/// </summary>
		private enum OBDMockState
		{
			NoMock,
			OBDMockSimple,
			OBDMockLogBased,
			SAMock
		}
		
	}

}

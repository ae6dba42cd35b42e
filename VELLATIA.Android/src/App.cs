/*
 * Sets up the Android app once at startup: Init tunes the thread pool, registers platform adapters
 * and services in the SimpleIoc container, builds the page-name-to-activity map for navigation and
 * wires app lifecycle events to state updates. The lifecycle handlers resolve IAppFlowProvider
 * only when an event fires, so it must be registered somewhere before the first event. The
 * unhandled-exception handler uses the same container to log the failure, persist pending data and
 * route status, and close the Bluetooth connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

using VELLATIA.Adapters;
using VELLATIA.Adapters.Android;
using VELLATIA.Adapters.Android.Interfaces;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Ioc;

using MobileXamarinInsights = Xamarin.Insights;
using MobileTypeActivityName = VELLATIA.Adapters.Android.NavigationService.TypeActivityName;

namespace VELLATIA.Android
{
	/// <summary>
	/// Static holder for the view-model locator, the initialization flag and the startup and crash
	/// hooks.
	/// </summary>
	public static class App
	{
		/// <summary>
		/// Backing field for Locator; stays null until the first read of Locator.
		/// </summary>
		private static ViewModelLocator _locator;

		/// <summary>
		/// Set to true only as the last step of Init, so it stays false if any registration before
		/// it throws.
		/// </summary>
		public static bool Initialized
		{
			get; private set;
		}

		/// <summary>
		/// Creates the locator on first access and returns the same instance afterwards.
		/// </summary>
		public static ViewModelLocator Locator
		{
			get { return _locator ?? (_locator = new ViewModelLocator()); }
		}

		public static async Task Init()
		{
			// The maximum is raised first because SetMinThreads is rejected when the requested
			// minimum exceeds the current maximum, so the order matters.
			ThreadPool.SetMaxThreads (200, 200);
			// Lets the pool start up to 100 worker and 100 I/O threads on demand without its usual
			// injection delay.
			ThreadPool.SetMinThreads (100, 100);

			GlobalVariables.CurrentPlatform = MobilePlatform.Android;

			// Hooked before any registration, so a crash later in Init or at runtime reaches the
			// handler below.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			SimpleIoc.Default.Register<LogCatLogger>(() => new LogCatLogger());
			SimpleIoc.Default.Register<IDispatcherAdapter, DispatcherAdapter>();
			SimpleIoc.Default.Register<IThreadAdapter, ThreadAdapter>();
			SimpleIoc.Default.Register<IHttpClient, HttpClient>();
			SimpleIoc.Default.Register<IMessageBoxAdapter, MessageBoxAdapter>();
			SimpleIoc.Default.Register<ISettingsService, SettingsService>();
			SimpleIoc.Default.Register<IInstanceFactory, InstanceFactory>();
			SimpleIoc.Default.Register<IDataStorer, DataStorer>();
			SimpleIoc.Default.Register<IInternetConnectionTypeRecognizer, InternetConnectionTypeRecognizer>();
			SimpleIoc.Default.Register<IBlobAdapter, BlobAdapter>();
			SimpleIoc.Default.Register<IBatteryAdapter, BatteryAdapter>();
			SimpleIoc.Default.Register<ICameraService, CameraServiceStub>();
			SimpleIoc.Default.Register<IDeviceDataProvider, DeviceDataProvider>();
			SimpleIoc.Default.Register<IDispacherTimerAdapter, DispatcherTimerAdapter>();
			SimpleIoc.Default.Register<ITilesProvider, MockTilesProvider>();
			SimpleIoc.Default.Register<IPhoneAdapter, PhoneAdapter>();
			SimpleIoc.Default.Register<IApplicationDataAdapter, ApplicationDataAdapter>();
			SimpleIoc.Default.Register<IMediaPlayerLauncherAdapter, MediaPlayerLauncherAdapter>();
			SimpleIoc.Default.Register<IControlInjector, ControlInjector>();

			SimpleIoc.Default.Register<IIsolatedStorageFilestreamAdapter, IsolatedStorageFilestreamAdapter>();

			SimpleIoc.Default.Register<IXamarinInsightsProvider, XamarinInsightsProvider>();
			SimpleIoc.Default.Register<ILocalyticsInsightsProvider, LocalyticsInsightsProvider>();

			// One adapter instance is shared, so the OBD manager and every resolution of
			// IBluetoothAdapter use the same Bluetooth object.
			var bluetoothAdapter = new Adapters.Android.BluetoothAdapter();
			SimpleIoc.Default.Register<IOBDAdapterManager>(() => new OBDAdapterManager(bluetoothAdapter, null, null));
			SimpleIoc.Default.Register<IBluetoothAdapter>(() => bluetoothAdapter);

			// Exactly one events provider is registered, chosen by application model. The
			// navigation service and the lifecycle wiring below resolve this interface and depend
			// on this registration.
			if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
				SimpleIoc.Default.Register<IApplicationEventsProvider, B2BApplicationEventsProvider>();
			else if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
				SimpleIoc.Default.Register<IApplicationEventsProvider, B2CApplicationEventsProvider>();

			if (!GlobalVariables.AreMocksAllowed)
			{
				SimpleIoc.Default.Register<IGpsAdapter, GpsAdapter>();
			}
			else
			{
				SimpleIoc.Default.Register<IGpsAdapter, GpsAdapter>();
			}

			// Page names -> activities map
			var map = new List<MobileTypeActivityName>
			{
				new MobileTypeActivityName { Name = PageNames.StartPage,           Type = typeof(Android.Activities.NewRouteActivity) },
				new MobileTypeActivityName { Name = PageNames.SetupPage,           Type = typeof(Android.Activities.SetupActivity)    },
				new MobileTypeActivityName { Name = PageNames.SignInPage,          Type = ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B ? typeof(Android.Activities.SignInB2BActivity) : typeof(Android.Activities.SignInB2CActivity) },
				new MobileTypeActivityName { Name = PageNames.RegisterPage,        Type = typeof(Android.Activities.RegisterMPActivity)},
				new MobileTypeActivityName { Name = PageNames.RegisterSuccessPage, Type = typeof(Android.Activities.RegisterSuccessActivity)},
				new MobileTypeActivityName { Name = PageNames.RecoveryPage ,       Type = typeof(Android.Activities.RecoveryActivity)},
				new MobileTypeActivityName { Name = PageNames.RecoverySuccessPage, Type = typeof(Android.Activities.RecoverySuccessActivity)},
				new MobileTypeActivityName { Name = PageNames.SelectVehiclePage,   Type = typeof(Android.Activities.ManageVehiclesActivity)},
				new MobileTypeActivityName { Name = PageNames.MainPage,            Type = typeof(Android.Activities.DashboardActivity)},
				new MobileTypeActivityName { Name = PageNames.AddEditCarPage,      Type = typeof(Android.Activities.AddVehicleActivity)},
				new MobileTypeActivityName { Name = PageNames.FieldPickerPage,     Type = typeof(Android.Activities.FieldPickerActivity)},
				new MobileTypeActivityName { Name = PageNames.ChartPickerPage,     Type = typeof(Android.Activities.ChartPickerActivity)},
				new MobileTypeActivityName { Name = PageNames.SettingsPage,        Type = typeof(Android.Activities.SettingsActivity)},
				new MobileTypeActivityName { Name = PageNames.AboutPage,           Type = typeof(Android.Activities.AboutActivity)},
				new MobileTypeActivityName { Name = PageNames.DriverStatsPage,     Type = typeof(Android.Activities.OverviewActivity)},
				new MobileTypeActivityName { Name = PageNames.CallPage,            Type = typeof(Android.Activities.QuickCallActivity)},
				new MobileTypeActivityName { Name = PageNames.MapPage,             Type = typeof(Android.Activities.MapActivity)},
				new MobileTypeActivityName { Name = PageNames.AddContactsPage,     Type = typeof(Android.Activities.AddContactsActvity)},
				new MobileTypeActivityName { Name = PageNames.PhoneBookPage,       Type = typeof(Android.Activities.PhoneBookActivity)},
				new MobileTypeActivityName { Name = PageNames.TripDetailsPage,     Type = typeof(Android.Activities.RouteDetailsActivity)},
				new MobileTypeActivityName { Name = PageNames.MultipleDevicesPage, Type = typeof(Android.Activities.SelectDeviceActivity)},
				new MobileTypeActivityName { Name = PageNames.ConnectionGuidePage, Type = typeof(Android.Activities.ConnectionGuideActivity)},
				new MobileTypeActivityName { Name = PageNames.PostSplashPage,      Type = typeof(Android.Activities.PostSplashActivity)},

				new MobileTypeActivityName { Name = "EcoControlTestView",          Type = typeof(Android.Activities.EcoControlTestActivity) }
			};

			// Resolves the events provider registered above. SimpleIoc caches default instances,
			// so this provider is the same object that gets the lifecycle subscriptions next.
			var navigationService = new NavigationService(map, SimpleIoc.Default.GetInstance<IApplicationEventsProvider>());

			var applicationEventsProvider = SimpleIoc.Default.GetInstance<IApplicationEventsProvider>();
			// Each event maps to one ApplicationState value in the handlers below: launched, back
			// to active, or background.
			applicationEventsProvider.ApplicationLaunched += ApplicationLaunched;
			applicationEventsProvider.ApplicationActivated += ApplicationActivated;
			applicationEventsProvider.ApplicationInBackground += ApplicationInBackground;

			// The factory always returns the single navigation service built above, with its full
			// page map.
			SimpleIoc.Default.Register<INavigationService>(() => navigationService);

			// Reports go through the Insights API set up here, as the crash handler does.
			MobileXamarinInsights.Initialize(InsightsManager.XamarinApiKey, Application.Context, false);

			Initialized = true;
		}

		/// <summary>
		/// Async void because it is an event handler. IAppFlowProvider is resolved per event, not
		/// captured during Init.
		/// </summary>
		private static async void ApplicationInBackground(object sender, EventArgs eventArgs)
		{
			await SimpleIoc.Default.GetInstance<IAppFlowProvider>().UpdateApplicationState(ApplicationState.Background);
		}

		private static async void ApplicationActivated(object sender, EventArgs eventArgs)
		{
			await SimpleIoc.Default.GetInstance<IAppFlowProvider>().UpdateApplicationState(ApplicationState.BackToActive);
		}

		private static async void ApplicationLaunched(object sender, EventArgs eventArgs)
		{
			await SimpleIoc.Default.GetInstance<IAppFlowProvider>().UpdateApplicationState(ApplicationState.Launched);
		}

		/// <summary>
		/// Runs when an exception escapes every handler. It logs first, then persists state, so the
		/// diagnostics are recorded even if a later save step fails.
		/// </summary>
		private static void CurrentDomain_UnhandledException(Object sender, UnhandledExceptionEventArgs e)
		{
			System.Diagnostics.Debugger.Break ();

			// The as-cast yields null when the thrown object is not an Exception. The ILogger call
			// below logs its ToString form in either case.
			Logger.Append ("[unhandled_exception]", e.ExceptionObject as Exception);

			// Global flag that other code can read to tell that this session ended in an unhandled
			// exception.
			GlobalVariables.UnhandledExceptionOccured = true;

			var log = SimpleIoc.Default.GetInstance<ILogger> ();

			log.Append (e.ExceptionObject.ToString (), LogLevel.Exception);

			if (e.ExceptionObject.ToString ().Contains ("External component has thrown an exception")) {
				var exception = e.ExceptionObject as System.Runtime.InteropServices.SEHException;
				var originalException = exception.GetBaseException ();
			}

			// Reading the current page can itself fail in a broken app state, so the error is
			// swallowed and the rest of the crash handling still runs.
			try {
				Logger.Append ("on page: " + Navigation.GetCurrentPage (), LogLevel.Exception);
			} catch {
			}

			// Skips the Insights report when the thrown object is not an Exception.
			if (e.ExceptionObject as Exception != null)
				Insights.Exception (e.ExceptionObject as Exception);

			// Save non-sent data and near to be sent data
			Settings.Write (SettingsKeys.ApplicationClosingTimestamp, DateTime.Now);
			// Blocks on the save with Wait because the handler is synchronous and the process may
			// end as soon as it returns.
			SimpleIoc.Default.GetInstance<IDataSendingController> ().SaveNonSentData ().Wait ();

			// Route status is saved before the Bluetooth connection is closed.
			IBluetoothConnection bluetoothConnection = SimpleIoc.Default.GetInstance<IBluetoothConnection> ();
			SimpleIoc.Default.GetInstance<IRouteManager> ().SaveStatus();
			bluetoothConnection.CloseConnection ();

			// Appends the buffered logcat text from the LogCatLogger registered in Init after a
			// visible separator, so it follows the exception entries in the log.
			log.Append ("\n\n||||||||||||||||||||||||||||||||||||||||||||LogCat||||||||||||||||||||||||||||||||||||||||||||\n" + SimpleIoc.Default.GetInstance<LogCatLogger> ().LogcatMessage, LogLevel.Exception);

			if (System.Diagnostics.Debugger.IsAttached) {
				System.Diagnostics.Debugger.Break ();
			}

			// Marks the end of crash handling; seeing this line in a log shows every step above
			// completed.
			Logger.Append ("[unhandled_exception] finished", LogLevel.Exception);
		}
	}
}

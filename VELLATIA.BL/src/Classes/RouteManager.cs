/*
 * Tracks the current driving route: it decides when a route begins, adds up its distance,
 * duration, fuel and eco-driving score, and persists it with a short per-vehicle history. GPS and
 * OBD events feed movement into counters until CheckNewRouteStart passes a threshold. It then
 * either starts a new route or continues the stored one, depending on
 * GlobalVariables.ShouldStartNewRoute. After that, each event adds to CurrentRouteData, which is
 * saved every few points and when the app goes to the background. The static NewRouteStarted flag
 * and the static _this instance are shared state. The UpdateReferences overloads must run before
 * GPS or OBD events arrive.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Mocks;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace VELLATIA.BL.Classes
{
	public class RouteManager : IRouteManager
	{
		/// <summary>
		/// Raised with a null sender only when the NewRouteStarted value actually changes, so other
		/// components can follow the route state without holding an instance.
		/// </summary>
		public static event EventHandler RouteStateChanged;

		/// <summary>
		/// Raised from the GPS handler when the BeamNG adapter is enabled and the GPS data reports
		/// a route restart while a route is running.
		/// </summary>
		public event EventHandler ForceRouteEnd;

		/// <summary>
		/// Static pointer to the most recently constructed instance; the IncrementRouteData methods
		/// reach route data through it.
		/// </summary>
		private static RouteManager _this;

		private IOBDManager _obdManager;

		private readonly IDriverAveragesProvider _driverAveragesProvider;
		private readonly IAppFlowProvider _appFlowProvider;
		private readonly IDispatcherAdapter _dispatcherAdapter;
		private readonly IDataSendingController _dataSendingController;
		private IAttachedDeviceTransmission _attachedDevice;
		private readonly IVehicleDataProvider _vehicleDataProvider;
		private readonly IEcoDrivingProvider _ecoDrivingProvider;

		private IGpsInterpreter _gpsInterpreter;

		private int _pointsCounter;

		/// <summary>
		/// Sum of LastTraveledMeters values received while no route is started; CheckNewRouteStart
		/// compares it against 0.02.
		/// </summary>
		private double _newRouteDistanceCheck;

		/// <summary>
		/// Count of complete OBD queues or packages received while no route is started;
		/// CheckNewRouteStart needs more than 10.
		/// </summary>
		private int _newRouteFullOBDQueuesCheck;

		private static bool _newRouteStarted;
		/// <summary>
		/// Cleared whenever NewRouteStarted is set to false, which re-arms the start check.
		/// Volatile because event handlers on different threads read it.
		/// </summary>
		private static volatile bool _checkNewRoutePassedRequirements;

		public double CurrentGpsSpeed { get; private set; }

		public static bool NewRouteStarted
		{
			get
			{
				return _newRouteStarted;
			}
			// Every assignment also copies the value into _checkNewRoutePassedRequirements, even
			// when the flag itself does not change; only a real change raises RouteStateChanged.
			set
			{
				StaticClasses.Logger.Append("setting NewRouteStarted to " + value, LogLevel.Any);
				_checkNewRoutePassedRequirements = value;
				if (_newRouteStarted != value)
				{
					_newRouteStarted = value;
					NotifyRouteStateChanged();
				}
			}
		}

		/// <summary>
		/// Stored in GlobalVariables, so every instance and other components see and replace the
		/// same route object.
		/// </summary>
		public RouteDataModel CurrentRouteData
		{
			get { return GlobalVariables.CurrentRouteData; }
			set { GlobalVariables.CurrentRouteData = value; }
		}

		/// <summary>
		/// Vehicle id mapped to that vehicle's most recent finished routes.
		/// AddCurrentRouteToHistory caps each list, and SaveStatus persists the whole dictionary.
		/// </summary>
		private Dictionary<Guid, List<RouteDataModel>> _routesHistoryData = new Dictionary<Guid, List<RouteDataModel>>();
		public Dictionary<Guid, List<RouteDataModel>> RoutesHistoryData
		{
			get { return _routesHistoryData; }
			set
			{
				_routesHistoryData = value;
			}
		}

		/// <summary>
		/// Serialises raising ForceRouteEnd from concurrent GPS callbacks.
		/// </summary>
		private object _lock2 = new object();
		/// <summary>
		/// Guards the threshold test in CheckNewRouteStart so that only one caller passes it and
		/// reads the pending start decision.
		/// </summary>
		private object _lock = new object();

		public RouteManager(IAttachedDeviceTransmission attachedDevice, IVehicleDataProvider vehicleDataProvider, IDataSendingController dataSendingController, IDriverAveragesProvider driverAveragesProvider, IAppFlowProvider appFlowProvider, IDispatcherAdapter dispatcherAdapter, IEcoDrivingProvider ecoDrivingProvider)
		{
			_attachedDevice = attachedDevice;
			_vehicleDataProvider = vehicleDataProvider;
			_appFlowProvider = appFlowProvider;
			_dispatcherAdapter = dispatcherAdapter;
			_driverAveragesProvider = driverAveragesProvider;
			_dataSendingController = dataSendingController;
			_ecoDrivingProvider = ecoDrivingProvider;

			// This fresh model is replaced straight away by the stored one in LoadStatus, which
			// runs after the event subscriptions.
			CurrentRouteData = new RouteDataModel();

			_attachedDevice.TransmissionLost += _attachedDevice_TransmissionLost;
			_appFlowProvider.ApplicationStateChanged += AppFlowProvider_ApplicationStateChanged;
			_vehicleDataProvider.RemovingVehicle += _vehicleDataProvider_RemovingVehicle;

			_this = this;

			LoadStatus();
		}

		/// <summary>
		/// Wires OBD events into route tracking. IncrementRouteData() also uses the GPS
		/// interpreter, so the GPS overload must already have run when OBD events arrive for a
		/// started route.
		/// </summary>
		public void UpdateReferences(IOBDManager obdManager)
		{
			_obdManager = obdManager;
			_obdManager.NewOBDCycleData += OBDManager_NewCycleData;
			_obdManager.ObdRequestQueueFinished += ObdRequestQueueFinished;
			_obdManager.FullPackageObdDataRecieved += _obdManager_FullPackageObdDataRecieved;
		}

		/// <summary>
		/// Saves progress and then clears NewRouteStarted. Clearing it also resets
		/// _checkNewRoutePassedRequirements, so the next movement must pass the start threshold
		/// again.
		/// </summary>
		void _attachedDevice_TransmissionLost(object sender, EventArgs e)
		{
			StaticClasses.Logger.Append("[RouteManager:ObdTransmissionLost] called, setting newRouteStartChecked to false", LogLevel.Any);
			SaveStatus();

			GlobalVariables.AddingPointsToRouteAllowed = false;
			NewRouteStarted = false;
		}

		async void _gpsInterpreter_NewData(object sender, EventArgs e)
		{
			// Before a route starts, distance only builds up toward the start threshold.
			// IncrementRouteData below ignores it unless a route is started or incognito mode is
			// on.
			if (!NewRouteStarted)
			{
				_newRouteDistanceCheck += _gpsInterpreter.LastAccurateData.LastTraveledMeters;
				await CheckNewRouteStart();
			}
			IncrementRouteData(_gpsInterpreter.LastAccurateData.LastTraveledMeters, _gpsInterpreter.LastAccurateData.Speed);

			lock (_lock2)
			{
				if (BeamNGGpsAdapter.IsEnabled && _gpsInterpreter.LastAccurateData.IsIndicatingRouteRestart && NewRouteStarted && ForceRouteEnd != null)
				{
					ForceRouteEnd(this, EventArgs.Empty);
				}
			}
		}

		async void _obdManager_FullPackageObdDataRecieved(object sender, EventArgs e)
		{
			// A package with GPS data only re-runs the check, with no OBD count added. A package
			// with OBD data adds one queue, so 11 such packages pass the threshold.
			if (!NewRouteStarted && _obdManager.CurrentSAFrame != null)
			{
				if (_obdManager.CurrentSAFrame.HasGPSData)
				{
					await CheckNewRouteStart();
				}
				if (_obdManager.CurrentSAFrame.HasOBDData)
				{
					_newRouteFullOBDQueuesCheck++;
					await CheckNewRouteStart();
				}
			}

			IncrementRouteData();
		}

		async void ObdRequestQueueFinished(object sender, EventArgs e)
		{
			// Only BitScope devices count finished request queues toward the start threshold;
			// other devices count through full packages instead.
			if (!NewRouteStarted && OBDManager.DeviceType == OBDDeviceType.BitScope)
			{
				_newRouteFullOBDQueuesCheck++;
				await CheckNewRouteStart();
			}

			IncrementRouteData();
		}

		void AppFlowProvider_ApplicationStateChanged(object sender, ApplicationState applicationState)
		{
			// Reads the provider's current state rather than the event argument, and saves
			// whenever the app moves to the background, closes or deactivates.
			if (_appFlowProvider.ApplicationState == ApplicationState.Background || _appFlowProvider.ApplicationState == ApplicationState.Closing || _appFlowProvider.ApplicationState == ApplicationState.Deactivated)
			{
				SaveStatus();
			}
		}

		private void _vehicleDataProvider_RemovingVehicle(object sender, EventArgs e)
		{
			// Drops the removed vehicle's route history and saves only when that vehicle has
			// history.
			if (RoutesHistoryData.ContainsKey((e as RemovingVehicleEventArgs).VehicleId))
			{
				RoutesHistoryData.Remove((e as RemovingVehicleEventArgs).VehicleId);
				SaveStatus();
			}
		}

		/// <summary>
		/// FuelBurnt is nullable and null plus a number stays null, so it is set to 0 on the first
		/// real reading. Infinite readings are skipped. The average is FuelBurnt / Distance * 100,
		/// for example 0.5 burnt over 10 distance gives 5.
		/// </summary>
		public void NewFuelConsumptionData(FuelConsumptionData data)
		{
			if (CurrentRouteData != null)
			{
				if (CurrentRouteData.FuelBurnt == null && data.LastFuelBurnt != null)
				{
					CurrentRouteData.FuelBurnt = 0;
				}

				if (data.LastFuelBurnt != null && !double.IsInfinity((double)data.LastFuelBurnt))
				{
					CurrentRouteData.FuelBurnt += data.LastFuelBurnt;
					CurrentRouteData.RouteAverageFuelConsumption =
						(CurrentRouteData.FuelBurnt / CurrentRouteData.Distance) * 100;

					StaticClasses.Logger.Append("[RouteManager:NewFuelConsumptionData] current avg fuel is " + CurrentRouteData.RouteAverageFuelConsumption + " for distance " + CurrentRouteData.Distance, LogLevel.Any);
				}
			}
			else
			{
				StaticClasses.Logger.Append("[RouteManager:NewFuelConsumptionData] tried to add, while current route data was null", LogLevel.Any);
			}
		}

		void OBDManager_NewCycleData(object sender, NewOBDCycleDataEventArgs e)
		{
			NewFuelConsumptionData(e.FuelConsumptionData);
			// Replaces the route's eco score with the latest cycle score instead of accumulating
			// it.
			CurrentRouteData.RouteEcoDriving = e.CurrentEcoDrivingScore;
		}

		/// <summary>
		/// Returns the default vehicle, or the first known vehicle when there is no default.
		/// Returns null when there are no vehicles.
		/// </summary>
		public VehicleModel GetSASynchronizationRouteVehicle()
		{
			VehicleModel defaultVehicle = _vehicleDataProvider.GetDefaultVehicle();
			if (defaultVehicle == null && _vehicleDataProvider.Vehicles.Count > 0)
			{
				defaultVehicle = _vehicleDataProvider.Vehicles[0];
			}

			return defaultVehicle;
		}

		/// <summary>
		/// Sets up a route rebuilt from smart adapter data with given start and end times.
		/// NewRouteStarted is left untouched. The route is marked OBD-only, and the API request is
		/// sent only when a driver profile id is stored.
		/// </summary>
		public async Task StartNewSASynchronizationRoute(Guid id, DateTime startingTime, DateTime endingTime)
		{
			// Recomputes the fuel average after adding each reading. Skips readings that are null
			// or infinite.
			ResetNewRouteStartParameters();
			Settings.Write(SettingsKeys.CurrentFullDataModelNumber, 0);

			CurrentRouteData.ApiModel.DateTime = startingTime;
			CurrentRouteData.RouteId = id;
			StaticClasses.Logger.Append("[RouteManager:StartNewSASynchronizationRoute] new RouteId: " + CurrentRouteData.RouteId, LogLevel.Any);

			CurrentRouteData.Averages = DriverAveragesProvider.CurrentRouteAverages;
			var vehicleId = GetSASynchronizationRouteVehicle().Id;
			CurrentRouteData.ApiModel.DriverProfileId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId);
			CurrentRouteData.ApiModel.MobileDeviceId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DeviceId);
			CurrentRouteData.ApiModel.VehicleId = vehicleId;
			CurrentRouteData.ApiModel.HasObdData = true;
			CurrentRouteData.ApiModel.IsFromSmartAdapter = true;
			CurrentRouteData.ApiModel.HasGpsData = false;

			CurrentRouteData.Duration = endingTime.Subtract(startingTime);

			SaveStatus();

			if (CurrentRouteData.ApiModel.DriverProfileId != Guid.Empty)
			{
				await _dataSendingController.AddNewRouteRequest(CurrentRouteData.ApiModel, false);
			}
			else
			{
				System.Diagnostics.Debugger.Break();
			}

			Insights.RouteStart(false);
		}

		/// <summary>
		/// Finishes the previous route first. EndRoute(true, false) submits it and swaps in a fresh
		/// RouteDataModel but keeps the start flags. This method then stamps the new model with the
		/// current UTC time and a new id.
		/// </summary>
		public async Task StartNewRoute()
		{
			try
			{
				StaticClasses.Logger.Append("[RouteManager:StartNewRoute] starting", LogLevel.Any);
				await EndRoute(true, false);
				Settings.Write(SettingsKeys.CurrentFullDataModelNumber, 0);
				CurrentRouteData.ApiModel.DateTime = DateTime.UtcNow;
				CurrentRouteData.RouteId = Guid.NewGuid();
				// Setting the flag here keeps the GPS and OBD handlers from running another start
				// check while the awaits below are pending.
				NewRouteStarted = true;
				StaticClasses.Logger.Append("[RouteManager:StartNewRoute] step 2", LogLevel.Any);

				ResetNewRouteStartParameters();
				if (GlobalVariables.IncognitoMode)
				{
					CurrentRouteData.IncognitoRoute = true;
				}

				StaticClasses.Logger.Append("[RouteManager:StartNewRoute] new RouteId: " + CurrentRouteData.RouteId, LogLevel.Any);

				StaticClasses.Logger.Append("[RouteManager:StartNewRoute] step 3", LogLevel.Any);
				_ecoDrivingProvider.StartForNewRoute();
				_driverAveragesProvider.StartForNewRoute();
				CurrentRouteData.Averages = DriverAveragesProvider.CurrentRouteAverages;
				StaticClasses.Logger.Append("[RouteManager:StartNewRoute] step 4", LogLevel.Any);
				// Incognito routes get no driver, device or vehicle ids and are never announced to
				// the API; they are only saved locally.
				if (!GlobalVariables.IncognitoMode)
				{
					CurrentRouteData.ApiModel.DriverProfileId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId);
					CurrentRouteData.ApiModel.MobileDeviceId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DeviceId);
					CurrentRouteData.ApiModel.VehicleId = GlobalVariables.Vehicle.Id;
					CurrentRouteData.ApiModel.HasObdData = GlobalVariables.ApplicationMode.IsOBD();
					SaveStatus();
					await _dataSendingController.AddNewRouteRequest(CurrentRouteData.ApiModel, true);
				}
				else
				{
					SaveStatus();
				}

				Insights.RouteStart(false);
			}
			catch (Exception ex)
			{
				StaticClasses.Logger.Append("[RouteManager:StartNewRoute] thrown", ex);
				throw;
			}
		}

		public void UpdateReferences(IGpsInterpreter gpsIntepreter)
		{
			_gpsInterpreter = gpsIntepreter;
			_gpsInterpreter.NewData += _gpsInterpreter_NewData;
			_gpsInterpreter.SignalLost += _gpsInterpreter_SignalLost;
		}

		/// <summary>
		/// Keeps the last GPS speed as CurrentGpsSpeed only while it is below the configured
		/// overlay threshold.
		/// </summary>
		void _gpsInterpreter_SignalLost(object sender, EventArgs e)
		{
			if (_gpsInterpreter.CurrentData.Speed < Resources.Configuration.SpeedBelowNotShowingNoGpsOverlay)
			{
				CurrentGpsSpeed = _gpsInterpreter.CurrentData.Speed;
			}
		}

		/// <summary>
		/// Writes both the live route and the history dictionary, then lets the eco-driving
		/// provider save its own state.
		/// </summary>
		public void SaveStatus()
		{
			Settings.Write(SettingsKeys.CurrentRouteData, CurrentRouteData);
			Settings.Write(SettingsKeys.RouteHistoryData, _routesHistoryData);
			_ecoDrivingProvider.SaveStatus();
		}

		/// <summary>
		/// Returns true when a new route should begin. When the answer depends on time gaps or the
		/// user, it does not start the route itself. In incognito mode it starts the route directly
		/// unless one is already running.
		/// </summary>
		public async Task<bool> ShouldStartNewRoute(bool prompt = true)
		{
			StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] called", LogLevel.Any);

			if (GlobalVariables.IncognitoMode)
			{
				//in incognito mode always start new route unless route was set to NewRouteStarted = true by incognito settings dialog
				if (!RouteManager.NewRouteStarted)
				{
					StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] its incognito mode and new route was not started, so starting new route", LogLevel.Any);
					await StartNewRoute();
					RouteManager.NewRouteStarted = true;
					return true;
				}
				return false; //skip new route all together, since its already started as incognito route
			}
			else if (!IsRouteInProgress())
			{
				return true;
			}
			if (NewRouteStarted)
			{
				return false; //skip new route all together since its already started
			}

			// A stored route recorded in a different mode (GPS vs OBD) from the current one is
			// never continued.
			if (GlobalVariables.ApplicationMode == ApplicationMode.GPS && CurrentRouteData.ApiModel.HasObdData)
			{
				return true;
			}
			else if (GlobalVariables.ApplicationMode.IsOBD() && !CurrentRouteData.ApiModel.HasObdData)
			{
				return true;
			}

			var closingTimestamp = StaticClasses.Settings.Read<DateTime>(SettingsKeys.ApplicationClosingTimestamp);
			var disconnectedTimestamp = StaticClasses.Settings.Read<DateTime>(SettingsKeys.ApplicationDisconnectedTimestamp);

			var closingDifference = DateTime.Now.Subtract(closingTimestamp);
			var disconnectedDifference = DateTime.Now.Subtract(disconnectedTimestamp);

			StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] first run, closing dates are, now: " + DateTime.Now + " ,timestamp: " + closingTimestamp + " ,difference: " + closingDifference, LogLevel.Any);
			StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] first run, disconnected dates are, now: " + DateTime.Now + " ,timestamp: " + disconnectedTimestamp + " ,difference: " + disconnectedDifference, LogLevel.Any);

			// Example: closed 20 minutes ago and disconnected 10 minutes ago gives a new route.
			// Disconnected 3 minutes ago continues whatever the closing time. Closed 10 minutes
			// ago and disconnected 10 minutes ago falls through to the prompt.
			if (closingDifference > TimeSpan.FromMinutes(15) && (disconnectedDifference > TimeSpan.FromMinutes(4)))
			{
				StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] will start new route cause of difference", LogLevel.Any);
				return true;
			}
			else if (disconnectedDifference <= TimeSpan.FromMinutes(4))
			{
				StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] will continue last route cause of recent disconnect.", LogLevel.Any);
				return false;
			}

			StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] asking for route continue", LogLevel.Any);

			// Without a prompt the button stays -1, so the old route is continued. Only button 2
			// (the No answer) starts a new one.
			var result = new GlobalMessageBoxResult(-1, false);
			if (prompt)
				result = await MessageBox.Show(AppResources.MessageBoxUnfinishedRoute, AppResources.MessageBoxNotFinishedRouteMsg, AppResources.Yes, AppResources.No);
			if (result.Button == 2)
			{
				StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] will start new route cause of user decision.", LogLevel.Any);
				return true;
			}
			else
			{
				StaticClasses.Logger.Append("[RouteManager:ShouldStartNewRoute] will continue last route cause of user decision.", LogLevel.Any);
				return false;
			}
		}

		/// <summary>
		/// Resumes the stored route by restoring its vehicle and driver averages. If there is no
		/// stored id, or restoring throws, it starts a fresh route instead.
		/// </summary>
		async public Task ContinueRoute()
		{
			StaticClasses.Logger.Append("[RouteManager:ContinueRoute] called for " + CurrentRouteData.RouteId, LogLevel.Any);

			ResetNewRouteStartParameters();
			if (CurrentRouteData.RouteId == Guid.Empty)
			{
				StaticClasses.Logger.Append("[RouteManager:ContinueRoute] so starting new route", LogLevel.Any);
				await StartNewRoute();
			}
			else
			{
				try
				{
					_vehicleDataProvider.SetVehicle(CurrentRouteData.ApiModel.VehicleId);
					_driverAveragesProvider.ContinueForRoute(CurrentRouteData);
				}
				catch (Exception ex)
				{
					StaticClasses.Logger.Append("[RouteManager:ContinueRoute] thrown ", ex);
					StaticClasses.Logger.Append("[RouteManager:ContinueRoute] ..so starting new route", LogLevel.Any);
					StartNewRoute();
				}

				Insights.RouteStart(true);
			}
		}

		/// <summary>
		/// Submits the route unless it is incognito or has no id, and adds it to history. Then it
		/// resets eco and average tracking. With markRouteChecks false the start flags stay set,
		/// which is what StartNewRoute relies on.
		/// </summary>
		public async Task EndRoute(bool removeCurrentRouteData = true, bool markRouteChecks = true)
		{
			try
			{
				StaticClasses.Logger.Append("[RouteManager:EndRoute] called", LogLevel.Any);
				SASynchronizer.NeedsUpdatePackageNumberToApi = true;
				OBDManager.ResetDistanceFromSpeedComputing();
				if (!CurrentRouteData.IncognitoRoute && !CurrentRouteData.RouteId.Equals(Guid.Empty))
				{
					StaticClasses.Logger.Append("Closing route's route data: " + CurrentRouteData.FuelBurnt + " litres burnt; " + CurrentRouteData.RouteAverageFuelConsumption + " Average l/100km consumption; " + CurrentRouteData.Duration + " duration; " + CurrentRouteData.Distance + " km distance; ", LogLevel.Any);
					// The second argument is false only for routes that came from the smart
					// adapter.
					await _dataSendingController.AddNewRouteDataRequest(CurrentRouteData, !CurrentRouteData.ApiModel.IsFromSmartAdapter);
					// Keeps at most five finished routes per vehicle.
					AddCurrentRouteToHistory(CurrentRouteData, 5);
				}

				StaticClasses.Logger.Append("[RouteManager:EndRoute] step 2", LogLevel.Any);
				_ecoDrivingProvider.StartForNewRoute();
				_driverAveragesProvider.StartForNewRoute();

				ResetNewRouteStartParameters();

				StaticClasses.Logger.Append("[RouteManager:EndRoute] step 3", LogLevel.Any);
				if (markRouteChecks)
				{
					GlobalVariables.AddingPointsToRouteAllowed = false;
					NewRouteStarted = false;

					if (OBDManager.DeviceType == OBDDeviceType.SmartAdapter)
						SASynchronizer.NeedsUpdatePackageNumberToApi = true;
				}

				// Saved while CurrentRouteData still holds the ended route; the fresh model
				// assigned below is persisted on the next SaveStatus.
				SaveStatus();
				if (removeCurrentRouteData)
				{
					CurrentRouteData = new RouteDataModel();
				}
			}
			catch (Exception ex)
			{
				StaticClasses.Logger.Append("[RouteManager:EndRoute] thrown", ex);
				throw;
			}
		}

		/// <summary>
		/// The decision is taken inside the lock but acted on after it, because C# does not allow
		/// await inside a lock. Only the caller that crosses the threshold gets a decision other
		/// than NotSet.
		/// </summary>
		async Task CheckNewRouteStart()
		{
			var shouldStartNewRoute = ShouldStartNewRouteStatus.NotSet;
			lock (_lock)
			{
				if (!_checkNewRoutePassedRequirements)
				{
					//if route is above these limits, start new route
					if (_newRouteDistanceCheck > 0.02 || _newRouteFullOBDQueuesCheck > 10)
					{
						_checkNewRoutePassedRequirements = true;
						StaticClasses.Logger.Append("[RouteManager:CheckNewRouteStart] passed requirements by: " + _newRouteDistanceCheck + " km, " + _newRouteFullOBDQueuesCheck + " queues.", LogLevel.Any);

						// The pending decision is consumed and reset, so later passes do not reuse
						// it. If it was NotSet, tracking starts on the current route without
						// calling StartNewRoute or ContinueRoute.
						shouldStartNewRoute = GlobalVariables.ShouldStartNewRoute;
						GlobalVariables.AddingPointsToRouteAllowed = true; //mark when new route check is started
						NewRouteStarted = true;

						GlobalVariables.ShouldStartNewRoute = ShouldStartNewRouteStatus.NotSet;
					}
				}
			}

			if (shouldStartNewRoute == ShouldStartNewRouteStatus.Yes)
			{
				await StartNewRoute();
			}
			else if (shouldStartNewRoute == ShouldStartNewRouteStatus.No)
			{
				await ContinueRoute();
			}
		}

		void ResetNewRouteStartParameters()
		{
			_newRouteDistanceCheck = 0; //reset distance parameters for new check
			_newRouteFullOBDQueuesCheck = 0; //reset queue parameters for new check
		}

		/// <summary>
		/// Used by OBD events. It adds distance and duration only while GPS is not accurate;
		/// otherwise the GPS handler already adds them. Distance comes from the GPS data of the
		/// current full data model.
		/// </summary>
		void IncrementRouteData()
		{
			if (NewRouteStarted || GlobalVariables.IncognitoMode)
			{
				if (!_gpsInterpreter.IsAccurate)
				{
					_this.CurrentRouteData.Duration = DateTime.UtcNow.Subtract(_this.CurrentRouteData.ApiModel.DateTime);

					if (_dataSendingController.CurrentFullDataModel != null && _dataSendingController.CurrentFullDataModel.GpsData != null)
					{
						if (_dataSendingController.CurrentFullDataModel.GpsData.LastTraveledMeters >= 0)
						{
							_this.CurrentRouteData.Distance += _dataSendingController.CurrentFullDataModel.GpsData.LastTraveledMeters;
						}
						else
						{
							StaticClasses.Logger.Append("[RouteManager:IncrementRouteData] distance was less than zero " + _dataSendingController.CurrentFullDataModel.GpsData.LastTraveledMeters, LogLevel.Any);
						}
					}

					// The counter is checked after incrementing: at 30 it becomes 31, which is
					// more than 30, so it saves and goes back to 0.
					if (++_this._pointsCounter > 30) //every 30. point we store route data
					{
						_this.SaveStatus();
						_this._pointsCounter = 0;
					}
				}
			}
		}

		/// <summary>
		/// Called by the GPS handler with the latest accurate data. Negative distances are logged
		/// and skipped. Duration is always measured from the route's start time to the current UTC
		/// time.
		/// </summary>
		void IncrementRouteData(double distance, double gpsSpeed)
		{
			if (NewRouteStarted || GlobalVariables.IncognitoMode)
			{
				_this.CurrentGpsSpeed = gpsSpeed;
				if (distance >= 0)
				{
					_this.CurrentRouteData.Distance += distance;
				}
				else
				{
					StaticClasses.Logger.Append("[RouteManager:IncrementRouteData_argumented] distance was less than zero " + distance, LogLevel.Any);
				}
				_this.CurrentRouteData.Duration = DateTime.UtcNow.Subtract(_this.CurrentRouteData.ApiModel.DateTime);

				if (++_this._pointsCounter > 30) //every 30. point we store route data
				{
					_this.SaveStatus();
					_this._pointsCounter = 0;
				}
			}
		}

		/// <summary>
		/// Used while replaying smart adapter points: the duration runs to the point's own
		/// timestamp instead of the current time, and nothing is saved here.
		/// </summary>
		public void IncrementSASynchronizedRouteData(double distance, double gpsSpeed, DateTime pointTimestamp)
		{
			CurrentGpsSpeed = gpsSpeed;
			if (distance >= 0)
			{
				CurrentRouteData.Distance += distance;
			}
			else
			{
				StaticClasses.Logger.Append("[RouteManager:IncrementSASynchronizedRouteData] distance was less than zero " + distance, LogLevel.Any);
			}
			CurrentRouteData.Duration = pointTimestamp.Subtract(_this.CurrentRouteData.ApiModel.DateTime);
		}

		/// <summary>
		/// Incognito routes count as not in progress, so ShouldStartNewRoute treats them as absent.
		/// </summary>
		bool IsRouteInProgress()
		{
			if (CurrentRouteData == null || CurrentRouteData.IncognitoRoute)
			{
				return false;
			}

			return CurrentRouteData.RouteId != Guid.Empty;
		}

		/// <summary>
		/// The guard tests CurrentRouteData, while the list uses route. A route id already present
		/// is ignored. When a sixth route is added with a limit of 5, index 0 (the oldest) is
		/// removed.
		/// </summary>
		void AddCurrentRouteToHistory(RouteDataModel route, int routeHistoryLengthPerVehicle)
		{
			if (CurrentRouteData != null && CurrentRouteData.RouteId != Guid.Empty)
			{
				if (!_routesHistoryData.ContainsKey(route.ApiModel.VehicleId))
				{
					_routesHistoryData[route.ApiModel.VehicleId] = new List<RouteDataModel>();
				}
				if (!_routesHistoryData[route.ApiModel.VehicleId].Exists(p => p.RouteId == route.RouteId))
				{
					_routesHistoryData[route.ApiModel.VehicleId].Add(route);
					if (_routesHistoryData[route.ApiModel.VehicleId].Count > routeHistoryLengthPerVehicle)
					{
						_routesHistoryData[route.ApiModel.VehicleId].RemoveAt(0);
					}
				}
			}
		}

		/// <summary>
		/// Restores the stored route and lets eco-driving resume for it. A missing history falls
		/// back to an empty dictionary so later lookups work.
		/// </summary>
		void LoadStatus()
		{
			StaticClasses.Logger.Append("[RouteManager:LoadStatus] started", LogLevel.Any);
			CurrentRouteData = Settings.Read<RouteDataModel>(SettingsKeys.CurrentRouteData);
			_ecoDrivingProvider.ContinueForRoute(CurrentRouteData);
			StaticClasses.Logger.Append("[RouteManager:LoadStatus] currentRouteData: " + CurrentRouteData, LogLevel.Any);

			_routesHistoryData = Settings.Read<Dictionary<Guid, List<RouteDataModel>>>(SettingsKeys.RouteHistoryData);
			if (_routesHistoryData != null)
			{
				StaticClasses.Logger.Append("[RouteManager:LoadStatus] _routesHistoryData count: " + _routesHistoryData.Count, LogLevel.Any);
			}
			else
			{
				_routesHistoryData = new Dictionary<Guid, List<RouteDataModel>>();
			}
		}

		private static void NotifyRouteStateChanged()
		{
			if (RouteStateChanged != null)
			{
				RouteStateChanged(null, EventArgs.Empty);
			}
		}
	}
}

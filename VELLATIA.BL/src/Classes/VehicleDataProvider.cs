/*
 * Keeps the company vehicle list, cached in settings under CompanyVehicles and refreshed from the
 * instance API, and tracks the active vehicle in GlobalVariables.Vehicle. The constructor loads
 * the cached list. GetVehicleDataFromApi replaces the list, rewrites the cache, reselects the
 * active vehicle by id, then adds statistics for each vehicle. SetVehicle fills in default limits
 * and passes them to the alerts provider before it publishes the vehicle. The update methods
 * change the active vehicle, the cached list and the server, and RemoveVehicle raises
 * RemovingVehicle after the server delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;

namespace VELLATIA.BL.Classes
{
	public class VehicleDataProvider : IVehicleDataProvider
	{
		private readonly IInstanceApiConnector _apiConnector;
		private readonly ICommonApiConnector _commonApiConnector;
		private readonly IAlertsProvider _alertsProvider;
		/// <summary>
		/// Set before the download awaits, so a non-forced call that arrives mid-download with a
		/// non-empty list skips it. It is reset to false on failure so the next call retries.
		/// </summary>
		private volatile bool _alreadyDownloadedOnce;

		/// <summary>
		/// Holds the last fuel type chosen; CurrentFuelType returns it only while no vehicle is
		/// active.
		/// </summary>
		private static FuelTypes _temporaryFuelType;

		public static FuelTypes CurrentFuelType
		{
			get { return GlobalVariables.Vehicle == null ? _temporaryFuelType : GlobalVariables.Vehicle.FuelTypeEnum; }
		}

		public bool AlreadyDownloadedOnce
		{
			get { return _alreadyDownloadedOnce; }
		}
		public List<VehicleModel> Vehicles { get; set; }

		public bool IsDefault(VehicleModel model)
		{
			return model.Id == StaticClasses.Settings.Read<Guid>(SettingsKeys.DefaultCar);
		}

		/// <summary>
		/// A stored id that is missing from Vehicles is cleared and null is returned, so the next
		/// call falls through to the single-vehicle rule. With an empty stored id, the only vehicle
		/// is returned when the list has exactly one, otherwise null.
		/// </summary>
		public VehicleModel GetDefaultVehicle()
		{
			if (StaticClasses.Settings.Read<Guid>(SettingsKeys.DefaultCar) != Guid.Empty)
			{
				var result = Vehicles.Find(p =>p.Id== StaticClasses.Settings.Read<Guid>(SettingsKeys.DefaultCar));
				if (result == null)
				{
					StaticClasses.Settings.Reset(SettingsKeys.DefaultCar);
				}
				return result;
			}
			if (Vehicles.Count == 1)
			{
				return Vehicles[0];
			}
			return null;
		}

		private Guid _temporaryVehicleGuid = new Guid("f7c784ea-ff45-4e73-873c-cbf79665f2b1"); 
		private object _lock = new object();

		public VehicleDataProvider(IInstanceApiConnector apiConnector, ICommonApiConnector commonApiConnector, IAlertsProvider alertsProvider)
		{
			_alertsProvider = alertsProvider;
			_apiConnector = apiConnector;
			_commonApiConnector = commonApiConnector;
			// Vehicles starts as the list written to the cache by earlier downloads and updates.
			Vehicles = StaticClasses.Settings.Read<List<VehicleModel>>(SettingsKeys.CompanyVehicles);
		}


		public event EventHandler RemovingVehicle;

		public async Task GetVehicleDataFromApi(bool force)
		{
			// Downloads when the list is empty, when forced, or when no download has succeeded
			// yet.
			if (Vehicles.Count == 0 || force || (!_alreadyDownloadedOnce))
			{
				try
				{
					_alreadyDownloadedOnce = true;
					Vehicles = await _apiConnector.GetVehicles();

					// The cache is written before statistics are fetched, so the new list is kept
					// even if a statistics call fails. It is written again with statistics at the
					// end.
					StaticClasses.Settings.Write(SettingsKeys.CompanyVehicles, Vehicles);
					if (GlobalVariables.Vehicle != null)
					{
						// Reselects by id so the active vehicle is the object from the new list
						// and its limits are reapplied. If the id is gone, SetVehicle returns
						// false and the old object stays active.
						SetVehicle(GlobalVariables.Vehicle.Id);
					}
					foreach (var vehicle in Vehicles)
					{
						// Requests run one after another; the first failure jumps to the catch and
						// leaves the rest without statistics.
						vehicle.VehicleStatistics = await _commonApiConnector.GetVehicleStatistics(vehicle.Id);
					}

					StaticClasses.Settings.Write(SettingsKeys.CompanyVehicles, Vehicles);
				}
				catch (Exception ex)
				{
					StaticClasses.Logger.Append("[VehicleDataProvider:GetVehicleDataFromApi] failed", ex);
					_alreadyDownloadedOnce = false;
					return;
				}
				_alreadyDownloadedOnce = true;
			}
		}



		public void SetVehicle(VehicleModel vehicle)
		{
			if (vehicle == null)
			{
				GlobalVariables.Vehicle = null;
				StaticClasses.Logger.Append("[VehicleDataProvider:SetVehicle] nulling", LogLevel.Any);
				return;
			}
			// Only a vehicle with no limits gets these defaults, and they are written onto the
			// passed model itself.
			if (vehicle.Limit == null)
			{
				vehicle.Limit = new Limit
				{
					MaxFuelConsumption = 16d,
					MaxRPM = 3200,
					MaxTemp = 110d,
				};
			}
			// Alert conditions are updated before the vehicle becomes active.
			_alertsProvider.UpdateConditions(vehicle.Limit);
			StaticClasses.Logger.Append("[VehicleDataProvider:SetVehicle] setting to " + vehicle, LogLevel.Any);

			GlobalVariables.Vehicle = vehicle;
		}

		public bool SetVehicle(Guid vehicleId)
		{
			StaticClasses.Logger.Append("[VehicleDataProvider:SetVehicle] called with id " + vehicleId, LogLevel.Any);
			var vehicle = Vehicles.Find(p => p.Id == vehicleId);
			if (vehicle != null)
			{
				SetVehicle(vehicle);
				StaticClasses.Logger.Append("[VehicleDataProvider:SetVehicle] setting to " + vehicle, LogLevel.Any);
				return true;
			}
			StaticClasses.Logger.Append("[VehicleDataProvider:SetVehicle] car not found", LogLevel.Any);
			return false;
		}


		public async Task UpdateCarFuelType(FuelTypes fuelType)
		{
			// Stored even when a vehicle is active, so it still applies after the vehicle is
			// cleared.
			_temporaryFuelType = fuelType;

			if (GlobalVariables.Vehicle != null)
			{
				GlobalVariables.Vehicle.FuelTypeEnum = fuelType;
			}
			// In incognito mode the change stays local, and Unknown is never saved or sent.
			if (!GlobalVariables.IncognitoMode)
			{
				if (fuelType == FuelTypes.Unknown) return;
				try
				{
					StaticClasses.Logger.Append("[VehicleDataProvider:UpdateCarFuelType] setting to: " + fuelType, LogLevel.Any);
					GlobalVariables.Vehicle.FuelTypeEnum = fuelType;
					GlobalVariables.Vehicle.DriverProfileId= StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId);
					// Compares against the cached settings list rather than Vehicles. When the
					// cache already has this fuel type, nothing is written or sent.
					var companyVehicles = StaticClasses.Settings.Read<List<VehicleModel>>(SettingsKeys.CompanyVehicles);
					var selectedCar = companyVehicles.Find(p => p.Id == GlobalVariables.Vehicle.Id);
					if (selectedCar == null) return;
					if (selectedCar.FuelTypeEnum == fuelType)
						return;
					selectedCar.FuelTypeEnum = fuelType;
					StaticClasses.Settings.Write(SettingsKeys.CompanyVehicles, companyVehicles);
					
					// Sends the whole active vehicle, including the DriverProfileId set above.
					await _apiConnector.UpdateVehicle(GlobalVariables.Vehicle);
				}
				catch (Exception ex)
				{
					StaticClasses.Logger.Append("[VehicleDataProvider:UpdateCarFuelType] caught " ,ex);
				}

				
			}
		}

		/// <summary>
		/// Has no incognito check and no skip for an unchanged value. Vehicles is written to the
		/// cache before the server call, and all exceptions are logged.
		/// </summary>
		public async Task UpdateCarMinimumEngineLoad(double value)
		{
			try
			{
				StaticClasses.Logger.Append("[VehicleDataProvider:UpdateCarMinimumEngineLoad] setting to: " + value, LogLevel.Any);
				GlobalVariables.Vehicle.BaseEngineLoad = value;
				GlobalVariables.Vehicle.DriverProfileId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId);
				// If the active vehicle is not in Vehicles, only the active object changes and
				// nothing is saved or sent.
				var selectedCar = Vehicles.Find(p => p.Id == GlobalVariables.Vehicle.Id);
				if (selectedCar == null) return;
				selectedCar.BaseEngineLoad = value;
				StaticClasses.Settings.Write(SettingsKeys.CompanyVehicles, Vehicles);
				
				await _apiConnector.UpdateVehicle(GlobalVariables.Vehicle);
			}
			catch (Exception ex)
			{
				StaticClasses.Logger.Append("[VehicleDataProvider:UpdateCarMinimumEngineLoad] caught " ,ex);
			}
		}

		/// <summary>
		/// Replaces both trouble code lists on the matching vehicle and saves the whole list to the
		/// cache only, with no server call.
		/// </summary>
		public void UpdateCarEngineCodes(List<OBDTroubleCode> newTroubleCodes, List<OBDTroubleCode> troubleCodeHistory, Guid vehicleId)
		{
			var selectedCar = Vehicles.Find(p => p.Id == vehicleId);
			selectedCar.NewTroubleCodes = newTroubleCodes;
			selectedCar.TroubleCodeHistory = troubleCodeHistory;
			StaticClasses.Settings.Write(SettingsKeys.CompanyVehicles, Vehicles);
		}

		/// <summary>
		/// Returns true only after the server removal succeeds. Missing connectivity shows its own
		/// message; any other exception shows a generic one. The Vehicles list is not changed here.
		/// </summary>
		public async Task<bool> RemoveVehicle(VehicleModel vehicle)
		{
			if (vehicle != null)
			{
				StaticClasses.Logger.Append("Deleting vehicle " + vehicle.Id + ", " + vehicle.Manufacturer + ", " + vehicle.Model, LogLevel.Any);
			}
			else
			{
				StaticClasses.Logger.Append("Deleting null vehicle", LogLevel.Any);
			}
			try
			{
				await _apiConnector.RemoveVehicle(vehicle);
				if (RemovingVehicle != null)
				{
					// Handlers run before the active vehicle is cleared.
					RemovingVehicle(this, new RemovingVehicleEventArgs(vehicle.Id));
				}
				if (GlobalVariables.Vehicle != null)
				{
					if (GlobalVariables.Vehicle.Id == vehicle.Id)
					{
						GlobalVariables.Vehicle = null;
					}
				}

				
				return true;
			}
			catch (NoInternetConnectionException)
			{
				StaticClasses.MessageBox.Show(AppResources.MessageBoxNoInternetConnectionPleaseEnsure, AppResources.MessageBoxCaptionError);
				return false;
			}
			catch (Exception)
			{
				StaticClasses.MessageBox.Show(AppResources.MessageBoxUnexpectedError, AppResources.MessageBoxCaptionError);
				return false;
			}

		}



		/// <summary>
		/// Stores only the id; GetDefaultVehicle checks it against the list when read.
		/// </summary>
		public void SetVehicleAsDefault(Guid id)
		{
			StaticClasses.Settings.Write(SettingsKeys.DefaultCar, id);
		}

		public void UncheckVehicleAsDefault()
		{
			StaticClasses.Settings.Reset(SettingsKeys.DefaultCar);
		}
	}

	/// <summary>
	/// Carries the removed vehicle's id to RemovingVehicle handlers.
	/// </summary>
	public class RemovingVehicleEventArgs : EventArgs
	{
		public Guid VehicleId
		{
			get; private set;
		}

		public RemovingVehicleEventArgs(Guid vehicleId)
		{
			VehicleId = vehicleId;
		}
	}
}

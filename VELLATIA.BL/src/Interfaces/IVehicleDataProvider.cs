/*
 * Declares the vehicle list, a default vehicle, and selection by model or Guid, with async updates
 * of fuel type, minimum engine load and API data, plus removal with a RemovingVehicle event.
 */
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IVehicleDataProvider
    {
        /// <summary>
        /// Takes the two lists IErrorCodesHandler exposes as NewTroubleCodes and
        /// TroubleCodeHistory, plus the vehicle id.
        /// </summary>
        void UpdateCarEngineCodes(List<OBDTroubleCode> newTroubleCodes, List<OBDTroubleCode> troubleCodeHistory, Guid vehicleId);
        
        bool AlreadyDownloadedOnce { get; }

        VehicleModel GetDefaultVehicle();

        bool IsDefault(VehicleModel model);

        Task UpdateCarFuelType(FuelTypes fuelType);

        List<VehicleModel> Vehicles { get; set; }

        /// <summary>
        /// force must always be given.
        /// </summary>
        Task GetVehicleDataFromApi(bool force);

        void SetVehicle(VehicleModel vehicle);

        /// <summary>
        /// Unlike the model overload, the Guid overload returns a bool.
        /// </summary>
        bool SetVehicle(Guid vehicleId);

        Task<bool> RemoveVehicle(VehicleModel vehicle);

        event EventHandler RemovingVehicle;

        Task UpdateCarMinimumEngineLoad(double value);

        void SetVehicleAsDefault(Guid id);

        void UncheckVehicleAsDefault();
    }
}

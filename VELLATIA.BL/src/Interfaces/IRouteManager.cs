/*
 * Declares route lifecycle control. ShouldStartNewRoute returns a bool, optionally after a prompt;
 * StartNewRoute, ContinueRoute and EndRoute act on the route; fuel data and SA synchronization
 * points feed the current route. History is a dictionary from Guid to lists of RouteDataModel,
 * kept beside CurrentRouteData.
 */
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IRouteManager
    {
        VehicleModel GetSASynchronizationRouteVehicle();

        event EventHandler ForceRouteEnd;

        void UpdateReferences(IOBDManager obdManager);

        void UpdateReferences(IGpsInterpreter gpsIntepreter);

        double CurrentGpsSpeed { get; }

        /// <summary>
        /// prompt defaults to true.
        /// </summary>
        Task<bool> ShouldStartNewRoute(bool prompt = true);

        Task ContinueRoute();

        /// <summary>
        /// Both flags default to true, so a bare EndRoute() behaves as EndRoute(true, true).
        /// </summary>
        Task EndRoute(bool removeCurrentRouteData = true, bool markRouteChecks = true);

        Task StartNewRoute();

        void NewFuelConsumptionData(FuelConsumptionData data);

        Task StartNewSASynchronizationRoute(Guid id, DateTime startingTime, DateTime endingTime);

        /// <summary>
        /// Takes distance, GPS speed and a point timestamp, for routes opened by
        /// StartNewSASynchronizationRoute.
        /// </summary>
        void IncrementSASynchronizedRouteData(double distance, double gpsSpeed, DateTime pointTimestamp);

        /// <summary>
        /// Settable, so a caller can replace the whole dictionary, not only its entries.
        /// </summary>
        Dictionary<Guid, List<RouteDataModel>> RoutesHistoryData { get; set; }
        
        RouteDataModel CurrentRouteData { get; set; }

        void SaveStatus();
    }
}

/*
 * Declares a component that collects routes, route data, events, OBD readings, eco-driving values,
 * error codes, photos and full-data models through its Add methods, and exposes what is still
 * pending through the Remaining lists and an IFullDataQueueService. SendAllData and
 * SaveNonSentData report their outcome as a bool. SendingData and SynchronizationStasusChanged let
 * callers follow progress.
 */
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IDataSendingController
    {
        bool SendingData { get; }

        Task LoadData();

        void RouteEndByUserOccured();

        Task ClearAllData();

        Task SetCurrentRouteHasGps();

        /// <summary>
        /// send defaults to true, so omitting it behaves the same as passing true.
        /// </summary>
        Task SetRouteHasGps(Guid routeId, bool send = true);

        event EventHandler SynchronizationStasusChanged;

        /// <summary>
        /// Receives the IOBDManager through a method rather than a constructor, so the reference
        /// can change later; IRouteManager has a matching overload.
        /// </summary>
        void UpdateReferences(IOBDManager obdManager);

        void AddNewEcoDrivingRouteValue(double ecoDriving);

        void AddNewEcoDrivingDriverValue(double ecoDriving);

        void AddNewObdData(ObdData obdData);

        Task AddNewRouteRequest(Route routeData, bool send = true);

        Task AddNewRouteDataRequest(RouteDataModel singleRouteData, bool send = true);

        FullDataModel CurrentFullDataModel { get; }

        Task AddNewEventRequest(RouteEvent routeEvent);

        Task AddNewFullDataModel(FullDataModel fullDataModel);

        Task AddNewErrorCodeRequest(string code, string description);

        Task AddNewPhotoRequest(CounterImage counterImage);

        /// <summary>
        /// firstCall must always be given; throwExceptions defaults to false.
        /// </summary>
        Task<bool> SendAllData(bool firstCall, bool throwExceptions = false);

        Task<bool> SaveNonSentData();
        
        #region Waiting for send lists

        List<Route> RemainingRoutes { get; }

        List<RouteEvent> RemainingEvents { get; }

        /// <summary>
        /// Packages are held behind IFullDataQueueService, so their count and contents are read
        /// asynchronously through GetCount and Peek, unlike the plain lists here.
        /// </summary>
        IFullDataQueueService RemainingPackages { get; }

        List<OBDErrorCode> RemainingErrorCodes { get; }

        List<CounterImage> RemainingCounterImages { get; }

        List<RouteDataModel> RemainingRoutesData { get; }

        List<Guid> RemainingRoutesToSetHasGpsData { get; }

        #endregion

        void Start();

        /// <summary>
        /// Same signature as IFullDataQueueService.SendUnexpectedErrorData.
        /// </summary>
        Task<bool> SendUnexpectedErrorData();
    }
}

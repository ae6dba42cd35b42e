/*
 * Declares local storage for data not yet sent. Each collection has a Get and a Save of the same
 * type, so a round trip reads or writes the whole collection at once, not single items.
 * ClearAllFiles covers every collection together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Keeps unsent data on the phone, one file per collection (FileNames).
    /// </summary>
    public interface IDataStorer
    {
        Task ClearAllFiles();
        /// <summary>
        /// Data packages are a queue of lists, each list one batch of FullDataModel, so the order
        /// of the batches is part of what is stored.
        /// </summary>
        Task<Queue<List<FullDataModel>>> GetDataPackagesAsync();
        Task<List<Route>> GetRoutesAsync();
        Task<List<RouteHistoryItem>> GetRoutesHistoryAsync();
        Task<List<RouteDataModel>> GetRoutesDataAsync();
        Task<List<RouteEvent>> GetRouteEventsAsync();
        Task<List<OBDErrorCode>> GetErrorCodesAsync();
        Task<List<CounterImage>> GetCounterImagesAsync();
        Task SaveDataPackagesAsync(Queue<List<FullDataModel>> packages);
        Task SaveRoutesAsync(List<Route> routes);
        Task SaveRoutesHistoryAsync(List<RouteHistoryItem> routes);
        Task SaveRoutesDataAsync(List<RouteDataModel> routes);
        Task SaveRouteEventsAsync(List<RouteEvent> events);
        Task SaveErrorCodesAsync(List<OBDErrorCode> errorCodes);
        Task SaveCounterImagesAsync(List<CounterImage> counterImages);
        Task<List<Guid>> GetRoutesToSetHasGpsData();
        Task SaveRoutesToSetHasGpsData(List<Guid> routesToSetHasGpsData);
    }
}

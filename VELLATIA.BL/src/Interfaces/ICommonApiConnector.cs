/*
 * Declares the asynchronous calls made to the backend API. They register routes and send route
 * data, events, error codes, data packages, and videos and images as streams. They read and write
 * the current frame id. They also fetch driver and vehicle statistics keyed by name, known OBD
 * device names, a blob SAS URL for a container, the raw vehicles string, and the minimal supported
 * app version for each mobile platform.
 */
using VELLATIA.BL.Static;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface ICommonApiConnector
    {
        Task SetRouteHasGpsData(Guid routeId);

        Task<Dictionary<string, DriverAverageModel>> GetVehicleStatistics(Guid vehicleId);
        
        Task SetCurrentSAFrameId(long id);

        Task<long> GetCurrentSAFrameId();

        Task<List<string>> GetOBDDeviceNames();

        Task AddOBDDeviceName(string deviceName);

        Task SendNewFullDataModelPackage(List<FullDataModel> package);

        Task<Dictionary<string, DriverAverageModel>> GetDriverStatistics();

        Task SendEvent(RouteEvent routeEvent);

        Task<Guid> RegisterNewRoute(Route route);

        Task SendRouteData(RouteDataModel data);

        Task SendVideo(RouteVideo videoMetadata, Stream stream);
        Task SendImage(CounterImage imageMetaData, Stream stream);

        Task AddErrorCode(OBDErrorCode error);

        Task<string> GetBlobSasUrl(string containerName);
        Task<string> GetRawStringVehicles();

        Task<Dictionary<MobilePlatform, string>> GetMinimalSupportedMobileVersion();
    }
}

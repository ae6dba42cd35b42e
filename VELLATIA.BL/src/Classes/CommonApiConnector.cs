/*
 * Sends the app's data to the backend and reads data back through the injected HTTP client,
 * usually as one request per method. Paths are built from route, vehicle and driver ids. Each call
 * passes the configured default API timeout, and slower calls add a fixed amount to it. Other than
 * the two injected dependencies, no state is kept between calls, so the methods can be called in
 * any order. Only route registration turns transport failures into the app's own exceptions; every
 * other method lets client errors reach the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models.ApiModels;
using System.IO;
using VELLATIA.Adapters;
using VELLATIA.BL.Static;
using VELLATIA.BL.Static.Extensions;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;
using System.Net;

namespace VELLATIA.BL.Classes
{
    public class CommonApiConnector : ICommonApiConnector
    {
        private readonly IHttpClient _httpClient;
        private readonly IDeviceDataProvider _deviceDataProvider;

        public CommonApiConnector(IHttpClient httpClient, IDeviceDataProvider deviceDataProvider)
        {
            _deviceDataProvider = deviceDataProvider;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Marks the route as having GPS data with a PUT whose body is an empty string; the route
        /// id is all the server is given.
        /// </summary>
        public async Task SetRouteHasGpsData(Guid routeId)
        {
            StaticClasses.Logger.Append("sending route/setgps for id " + routeId, LogLevel.Any);
            await _httpClient.Put("Route/" + routeId + "/SetGps", "", Resources.Configuration.DefaultApiTimeout);
        }

        public async Task SendNewFullDataModelPackage(List<FullDataModel> package)
        {
            // An empty batch returns at once with no request and no log entry.
            if (package.Count == 0)
                return;
            StaticClasses.Logger.Append("full data package count: " + package.Count, LogLevel.Any);
            // The whole batch is posted under the RouteId of the last item, so items from another
            // route would be filed under that one.
            await _httpClient.Post("Route/" + package.Last().RouteId + "/Data/mini", package, Resources.Configuration.DefaultApiTimeout);
        }

        public async Task<Dictionary<string, DriverAverageModel>> GetDriverStatistics()
        {
            // The driver id is read from settings here, while the SA frame calls below use
            // GlobalVariables.DriverId instead.
            var driverId = StaticClasses.Settings.Read<Guid>(Resources.SettingsKeys.DriverId);
            // In the unified mode the server returns mixed-type values that DriverAveragesProvider
            // converts; otherwise the server returns plain numbers that are wrapped here.
            if (ApplicationConfiguration.DriverStatsModel == DriverStatsModel.Unified)
            {
                // This call waits 78000 longer than the default, the largest extension in this
                // class.
                Dictionary<string, object> rawdata = await _httpClient.Get<Dictionary<string, object>>("MobileStatistics/Driver/" + driverId, Resources.Configuration.DefaultApiTimeout + 78000);
                return DriverAveragesProvider.ConvertStatsToModel(rawdata);
            }
            else
            {
                Dictionary<string, double> rawdata = await _httpClient.Get<Dictionary<string, double>>("Driver/" + driverId + "/Statistics", Resources.Configuration.DefaultApiTimeout + 2000 + 2000);
                Dictionary<string, DriverAverageModel> result = new Dictionary<string, DriverAverageModel>();
                // Each key/value pair becomes a DriverAverageModel with Name set to the key and
                // Value set to the number, stored under the same key. Source keys are unique, so
                // Add cannot collide, and an empty response gives an empty result.
                foreach (var dict in rawdata)
                {
                    DriverAverageModel newObj = new DriverAverageModel();
                    newObj.Name = dict.Key;
                    newObj.Value = dict.Value;
                    result.Add(newObj.Name, newObj);
                }
                return result;
            }
        }

        public async Task<Dictionary<string, DriverAverageModel>> GetVehicleStatistics(Guid vehicleId)
        {
            if (ApplicationConfiguration.DriverStatsModel == DriverStatsModel.Unified)
            {
                // Same split as the driver statistics, with a smaller extra timeout in each mode.
                Dictionary<string, object> rawdata = await _httpClient.Get<Dictionary<string, object>>("MobileStatistics/Vehicle/" + vehicleId, Resources.Configuration.DefaultApiTimeout + 14000);
                return DriverAveragesProvider.ConvertStatsToModel(rawdata);
            }
            else
            {
                Dictionary<string, double> rawdata = await _httpClient.Get<Dictionary<string, double>>("Vehicle/" + vehicleId + "/Statistics", Resources.Configuration.DefaultApiTimeout + 2000);
                Dictionary<string, DriverAverageModel> result = new Dictionary<string, DriverAverageModel>();
                foreach (var dict in rawdata)
                {
                    DriverAverageModel newObj = new DriverAverageModel();
                    newObj.Name = dict.Key;
                    newObj.Value = dict.Value;
                    result.Add(newObj.Name, newObj);
                }
                return result;
            }
        }

        public async Task<List<string>> GetOBDDeviceNames()
        {
            return await _httpClient.Get<List<string>>("OBDNames", Resources.Configuration.DefaultApiTimeout);
        }

        public async Task AddOBDDeviceName(string deviceName)
        {
            // The endpoint takes a list, so the single name is wrapped in a one-element list.
            List<string> body = new List<string>();
            body.Add(deviceName);
            await _httpClient.Post<List<string>>("OBDNames", body, Resources.Configuration.DefaultApiTimeout);
        }

        public async Task<string> GetBlobSasUrl(string containerName)
        {
            return await _httpClient.Get("Storage/" + containerName, Resources.Configuration.DefaultApiTimeout + 1000);
        }

        public async Task SendEvent(RouteEvent routeEvent)
        {
            await _httpClient.Post("Route/" + routeEvent.RouteId + "/Event", routeEvent, Resources.Configuration.DefaultApiTimeout);
        }

        public async Task SendRouteData(RouteDataModel data)
        {
            // The route data is converted to RouteInfo before sending, and the logged duration
            // comes from the original model.
            var route = new RouteInfo(data);
            StaticClasses.Logger.Append("[ApiConnector:SendRouteData] of duration: " + data.Duration, LogLevel.Any);
            await _httpClient.Post("Route/" + data.RouteId + "/Info", route, Resources.Configuration.DefaultApiTimeout + 13000);
        }

        public async Task AddErrorCode(OBDErrorCode error)
        {
            await _httpClient.Post("Vehicle/" + error.VehicleId + "/error", error, Resources.Configuration.DefaultApiTimeout);
        }

        public async Task SendVideo(RouteVideo videoMetadata, Stream stream)
        {
            await _httpClient.StreamUpload("Upload", videoMetadata , stream, Resources.Configuration.DefaultApiTimeout + 8000);
        }

        public async Task SendImage(CounterImage imageMetaData, Stream stream)
        {
            await _httpClient.StreamUpload("Upload/Image", imageMetaData, stream, Resources.Configuration.DefaultApiTimeout + 4000);
        }

        public async Task<Guid> RegisterNewRoute(Route route)
        {
           // The last argument is an error handler. It rethrows the exception it receives so the
           // catch blocks can sort it by type; types other than WebException and TimeoutException
           // leave the handler unchanged.
           return await _httpClient.Post<Guid>("Route/Register", route, Resources.Configuration.DefaultApiTimeout, e => {
               try
               {
                   throw e;
               }
               catch (WebException ee)
               {
                   // Response is null when the request never got a reply; in that case the
                   // original WebException is rethrown as is.
                   var wr = (HttpWebResponse)ee.Response;
                   var error = "";
                   if(wr!=null)
                   {
                       var code = wr.StatusCode;
                       StaticClasses.Logger.Append("[HttpClient.Post] Route/Register response status code: " + wr.StatusCode , LogLevel.Any);
                        // The error body is read synchronously with RunSync(1000) so its text can
                        // be checked for the BadRequest case below.
                        error = new StreamReader(wr.GetResponseStream()).ReadToEndAsync().RunSync(1000);
                   }
                   if (wr == null)
                       throw;
                   // A 404 is reported as NoInternetConnectionException, and a 401 as
                   // WrongCredentialsException.
                   if (wr.StatusCode == HttpStatusCode.NotFound)
                   {
                       throw new NoInternetConnectionException("No internet connection or server is down.", e);
                   }
                   if (wr.StatusCode == HttpStatusCode.Unauthorized)
                   {
                       throw new WrongCredentialsException("Personal code or device id is incorrect.", e);
                   }
                   if (wr.StatusCode == HttpStatusCode.BadRequest)
                   {
                       // A 400 whose body says the route already exists counts as success, and the
                       // locally known route.Id is returned. Registering the same route again
                       // therefore does not fail; any other 400 becomes BadRequestException.
                       if (error.Contains("Route already exists"))
                       {
                           StaticClasses.Logger.Append("[ApiConnector:RegisterNewRoute] Route already exists", LogLevel.Any);
                           return route.Id;
                       }
                       throw new BadRequestException("Bad Request.", e);
                   }
                   // Status codes not handled above are rethrown as the original WebException.
                   throw;
               }
               catch (System.TimeoutException te)
               {
                   // The framework TimeoutException is wrapped in the app's own TimeoutException
                   // type of the same name, so the full namespace is needed here.
                   throw new VELLATIA.Models.CustomExceptions.TimeoutException("Sending new package api call time out.", te);
               }
           });
        }

        public async Task<string> GetRawStringVehicles()
        {
            // This is the only call to an absolute address rather than a path relative to the API.
            string response = await _httpClient.GetRawStringFromAbsoluteAdress("http://cloud.vehicles.example/Scripts/app/providers/provider.vehiclesSource.js", Resources.Configuration.DefaultApiTimeout);
            return response;
        }

        public async Task<Dictionary<MobilePlatform, string>> GetMinimalSupportedMobileVersion()
        {
            return await _httpClient.Get<Dictionary<MobilePlatform, string>>("API/Version/Supported/Mobile", Resources.Configuration.DefaultApiTimeout);
        }

        public async Task SetCurrentSAFrameId(long id)
        {
            // The frame id is posted as the whole request body, under the same path that
            // GetCurrentSAFrameId reads from.
            await _httpClient.Post("Driver/" + GlobalVariables.DriverId + "/Frame", id, Resources.Configuration.DefaultApiTimeout);
        }

        public async Task<long> GetCurrentSAFrameId()
        {
            return await _httpClient.Get<long>("Driver/" + GlobalVariables.DriverId + "/Frame", Resources.Configuration.DefaultApiTimeout);
        }

    }
}

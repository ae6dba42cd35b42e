/*
 * Persists each app dataset as a JSON file in the app's private internal storage, with one file
 * per name from FileNames. Every getter calls GetFromFile with a fresh empty collection as its
 * fallback. Every saver calls SaveToFile, which replaces the whole file with the serialized
 * collection. ClearAllFiles deletes seven of these files; the counter-image file is not among them
 * and survives a clear. The async members await no I/O of their own, so the work runs on the
 * calling thread before the returned task completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models;
using Android;
using Java.IO;
using Android.App;
using System.IO;
using Android.Content;
using VELLATIA.Models.ApiModels;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.Adapters.Android
{
    public class DataStorer : IDataStorer
    {
        public async Task ClearAllFiles()
        {
            await RemoveFile(FileNames.DataPackages);
            await RemoveFile(FileNames.ErrorCodes);
            await RemoveFile(FileNames.Routes);
            await RemoveFile(FileNames.RoutesData);
            await RemoveFile(FileNames.RoutesEvents);
            await RemoveFile(FileNames.RoutesHistory);
            await RemoveFile(FileNames.RoutesToSetHasGpsData);
        }

        #region Files Manipulation

        /// <summary>
        /// Looks the file up by name in the app's private files directory and deletes it only if it
        /// is present, so clearing a file that was never saved does nothing.
        /// </summary>
        private async Task RemoveFile(string name)
        {
            Java.IO.File file = Application.Context.GetFileStreamPath(name);
            if (file.Exists())
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Returns defaultEmptyObject when the file is missing, empty or not valid JSON for T;
        /// otherwise it returns the deserialized value. JSON text null deserializes to null and is
        /// returned as is.
        /// </summary>
        private async Task<T> GetFromFile<T>(string filename, T defaultEmptyObject)
        {
            //opening file
            Java.IO.File file = Application.Context.GetFileStreamPath(filename);

            //check file existence
            if (!file.Exists())
            {
                // Creating an empty file keeps OpenFileInput from throwing FileNotFoundException;
                // the empty content then falls through to the default.
                file.CreateNewFile();
            }

            using (var fileInput = new StreamReader(Application.Context.OpenFileInput(filename)))
            {
                //read file content and return it
                var content = fileInput.ReadToEnd();

                //handle not serializable content - if error occured, 
                //return new instance of T 
                T deserializedContent;
                try
                {
                    deserializedContent = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content);
                }
                catch
                {
                    // Every deserialization error is swallowed, so a corrupt file reads as an
                    // empty collection and is overwritten on the next save.
                    deserializedContent = defaultEmptyObject;
                }

                // An empty file yields defaultEmptyObject here, whatever the parse above produced.
                return content.Length != 0 ? deserializedContent : defaultEmptyObject;
            }
        }

        private async Task SaveToFile<T>(string filename, T content)
        {
            var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(content);
            // FileCreationMode.Private replaces any existing content rather than appending to it;
            // disposing the writer flushes it and closes the stream.
            using (var fileOutput = new StreamWriter(Application.Context.OpenFileOutput(filename, FileCreationMode.Private)))
            {
                fileOutput.Write(serialized);
            }
        }

        #endregion

        #region Data Packages

        public async Task<Queue<List<FullDataModel>>> GetDataPackagesAsync()
        {
            // A queue round-trips as a JSON array of arrays, written front first, so dequeue order
            // survives a save and reload.
            return await GetFromFile(FileNames.DataPackages, new Queue<List<FullDataModel>>());
        }

        public async Task<List<Route>> GetRoutesAsync()
        {
            return await GetFromFile(FileNames.Routes, new List<Route>());
        }

        public async Task<List<RouteHistoryItem>> GetRoutesHistoryAsync()
        {
            return await GetFromFile(FileNames.RoutesHistory, new List<RouteHistoryItem>());
        }

        public async Task<List<RouteDataModel>> GetRoutesDataAsync()
        {
            return await GetFromFile(FileNames.RoutesData, new List<RouteDataModel>());
        }

        public async Task<List<RouteEvent>> GetRouteEventsAsync()
        {
            return await GetFromFile(FileNames.RoutesEvents, new List<RouteEvent>());
        }

        public async Task<List<OBDErrorCode>> GetErrorCodesAsync()
        {
            return await GetFromFile(FileNames.ErrorCodes, new List<OBDErrorCode>());
        }

        public async Task<List<CounterImage>> GetCounterImagesAsync()
        {
            return await GetFromFile(FileNames.CounterImages, new List<CounterImage>());
        }

        public async Task SaveDataPackagesAsync(Queue<List<FullDataModel>> packages)
        {
            await SaveToFile(FileNames.DataPackages, packages);
        }

        public async Task SaveRoutesAsync(List<Route> routes)
        {
            await SaveToFile(FileNames.Routes, routes);
        }

        public async Task SaveRoutesHistoryAsync(List<RouteHistoryItem> routes)
        {
            await SaveToFile(FileNames.RoutesHistory, routes);
        }

        public async Task SaveRoutesDataAsync(List<RouteDataModel> routes)
        {
            await SaveToFile(FileNames.RoutesData, routes);
        }

        public async Task SaveRouteEventsAsync(List<RouteEvent> events)
        {
            await SaveToFile(FileNames.RoutesEvents, events);
        }

        public async Task SaveErrorCodesAsync(List<OBDErrorCode> errorCodes)
        {
            await SaveToFile(FileNames.ErrorCodes, errorCodes);
        }

        public async Task SaveCounterImagesAsync(List<CounterImage> counterImages)
        {
            await SaveToFile(FileNames.CounterImages, counterImages);
        }

        public async Task<List<Guid>> GetRoutesToSetHasGpsData()
        {
            // Route ids are stored in their own file; as with the other getters, an absent or
            // unreadable file reads as an empty list.
            return await GetFromFile(FileNames.RoutesToSetHasGpsData, new List<Guid>());
        }

        public async Task SaveRoutesToSetHasGpsData(List<Guid> routesToSetHasGpsData)
        {
            await SaveToFile(FileNames.RoutesToSetHasGpsData, routesToSetHasGpsData);
        }

        #endregion
    }
}

/*
 * Uploads log data to Azure Blob Storage. The stream overload asks the API connector for a SAS URL
 * of a fixed log container, uploads the stream as a block blob, and turns any exception into
 * false. The folder overload reads a data-package file from a named local folder, zips it under a
 * timestamped name, and hands the archive to the stream overload.
 */
using System.IO;
using System.Threading.Tasks;
using VELLATIA.Adapters.Android.Interfaces;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using LogLevel = VELLATIA.BL.Classes.LogLevel;
using System;

namespace VELLATIA.Adapters.Android
{
    public class BlobAdapter : IBlobAdapter
    {
        #region Fields

        private readonly IApplicationDataAdapter _applicationDataAdapter;
        private readonly IZipper _zipper;
        private readonly ICommonApiConnector _apiConnector;
        /// <summary>
        /// Container name sent to the API connector to obtain the SAS URL for every upload.
        /// </summary>
        private const string MobileLogsContainerName = "mobilelogs";

        #endregion

        #region Ctor
        /// <summary>
        /// Dependencies are stored as given, without null checks.
        /// </summary>
        public BlobAdapter(IApplicationDataAdapter applicationDataAdapter, IZipper zipper, ICommonApiConnector apiConnector)
        {
            _applicationDataAdapter = applicationDataAdapter;
            _zipper = zipper;
            _apiConnector = apiConnector;
        }

        #endregion

        #region Public methods

        // Send single file
        public async Task<bool> SendFile(Stream fileStream, string filename, string containerName, string connectionString)
        {
            try
            {
                // The fixed log container's SAS URL is always used, so containerName and
                // connectionString have no effect on the target.
                string uri = await _apiConnector.GetBlobSasUrl(MobileLogsContainerName);
                // A SAS URI carries its own access token in the query, so no account key is needed
                // to build the container.
                CloudBlobContainer blobContainer = new CloudBlobContainer(new Uri(uri));

                // Getting a block blob reference makes no network call, so a name already in use
                // is overwritten by the upload that follows.
                CloudBlockBlob blobReference = blobContainer.GetBlockBlobReference(filename);
                // Uploads from the stream's current position; the caller must rewind a freshly
                // written stream.
                await blobReference.UploadFromStreamAsync(fileStream);
                await fileStream.FlushAsync();
                // This method takes ownership of the stream and disposes it on success; on failure
                // it is left open.
                fileStream.Dispose();

                return true;
            }
            catch (StorageException)
            {
                // Both catch branches return false, so callers cannot tell a storage failure from
                // any other failure.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Send single multi file
        public async Task<bool> SendFile(string foldername, string filename, string containerName, string connectionString)
        {
            IStorageFolderAdapter folder;

            try
            {
                Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Trying to get " + foldername + " folder.", LogLevel.Exception);
                // Any exception here, not only a missing folder, is handled by the catch below.
                folder = await _applicationDataAdapter.CurrentLocalFolderGetFolderAsync(foldername);
                Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Success.", LogLevel.Exception);
            }
            catch
            {
                Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Failed, folder does not exist.", LogLevel.Exception);
                // A folder that cannot be obtained returns true, whereas a missing file returns
                // false.
                return true;
            }

            // Example: "2024-01-31 14:05:09_<code>_log" contains spaces and colons, which are
            // carried into the blob name.
            var newFilename = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "_" + Settings.Read<string>(SettingsKeys.PersonalCode) + "_" + filename;

            IStorageFileAdapter file;
            try
            {
                Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Trying to get " + filename + " file.", LogLevel.Exception);
                // The file fetched is always FileNames.DataPackages; filename only affects the
                // uploaded name and log text.
                file = await folder.GetFileAsync(FileNames.DataPackages);
                Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Success.", LogLevel.Exception);
            }
            catch
            {
                Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Failed, file does not exist.", LogLevel.Exception);
                // Any lookup failure becomes null, which leads to the final false return.
                file = null;
            }

            if (file != null)
            {
                // The using block disposes the source stream on every exit, including the early
                // false return.
                using (Stream fileStream = await file.OpenStreamForRead())
                {
                    Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Trying to compress the file.", LogLevel.Exception);
                    // The archive entry ends in .txt and the uploaded blob in .zip, and both share
                    // the timestamped name.
                    Stream fileResultStream = _zipper.Compress(fileStream, newFilename + ".txt");
                    Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Trying to upload the file.", LogLevel.Exception);
                    // A failed upload is logged and reported by returning false.
                    if (!await SendFile(fileResultStream, newFilename + ".zip", containerName, connectionString))
                    {
                        Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Upload failed.", LogLevel.Exception);
                        return false;
                    }
                    Logger.Append("[IsoStaticClasses.Logger.SendUnexpectedErrorData] Upload success.", LogLevel.Exception);
                }

                // Reached only after the upload reported true.
                return true;
            }

            return false;
        }

        #endregion
    }
}

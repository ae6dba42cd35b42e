namespace VELLATIA.Adapters
{
    /// <summary>
    /// Facts about the phone and the app's installation, for logs, the API and the camera.
    /// </summary>
    public interface IDeviceDataProvider
    {
        long DeviceTotalMemory { get; }
        string GetDeviceDataBatch();
        string GetMemoryUsageDataBatch();
        string GetApplicationVersion();
        string GetUniqueDeviceId();
        string GetUniqueDeviceIdForSignalR();
        string GetWiFiSSID();
        void SetAppVersion(string version);
        string GetCurrentIpAddress();
    }
}

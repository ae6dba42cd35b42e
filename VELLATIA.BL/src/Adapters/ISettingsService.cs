namespace VELLATIA.Adapters
{
    /// <summary>
    /// Stores settings by key; ReadValue gives null for a missing key.
    /// </summary>
    public interface ISettingsService
    {
        object ReadValue<T>(string key);
        void WriteValue(string key, object value);
        void SaveSettings();
    }
}

/*
 * Stores settings as JSON strings in a private shared-preferences file. WriteValue serializes and
 * commits each value at once. ReadValue deserializes a stored string to T and returns null for
 * keys never written. SaveSettings commits an empty edit and discards any exception.
 */
using Android.App;
using Android.Content;
using Newtonsoft.Json;

namespace VELLATIA.Adapters.Android
{
    public class SettingsService : ISettingsService
    {
        private readonly ISharedPreferences _preferences;

        public SettingsService()
        {
            _preferences = Application.Context.GetSharedPreferences("EcuDrive", FileCreationMode.Private);
        }

        public object ReadValue<T>(string key)
        {
            // The result is typed object, so value types come back boxed and callers must cast.
            return _preferences.Contains(key) ? JsonConvert.DeserializeObject<T>(_preferences.GetString(key, string.Empty)) : null;
        }

        public void WriteValue(string key, object value)
        {
            var prefEditor = _preferences.Edit();

            prefEditor.PutString(key, JsonConvert.SerializeObject(value));
            prefEditor.Commit();
        }

        public void SaveSettings()
        {
            try
            {
                _preferences.Edit().Commit();
            }
            catch
            {
                // ignored
            }
        }
    }
}

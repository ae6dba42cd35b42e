namespace VELLATIA.Models
{
    /// <summary>
    /// This class is a setting object for settings service that caches all settings values.
    /// </summary>
	public class Setting
    {
        /// <summary>
        /// A key that serves as a setting's identifier in dictionary.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        ///  The value is of type 'object', as setting values can be of many various type.
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// The key must be unique within the service's dictionary.
        /// </summary>
        public Setting(string key, object defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
        }
    }
}

using System;

namespace VELLATIA.Models
{
    /// <summary>
    /// CouldRead separates a failed read from a stored null Value.
    /// </summary>
    public class SettingsServiceReading
    {
        public SettingsServiceReading(object value, bool couldRead)
        {
            Value = value;
            CouldRead = couldRead;
        }

        /// <summary>
        /// The value of the reading.
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// Boolean value indicating whether reading was successful or not.
        /// </summary>
        public bool CouldRead { get; set; }
    }
}

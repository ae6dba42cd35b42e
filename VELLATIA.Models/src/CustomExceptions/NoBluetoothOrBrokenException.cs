using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is a custom exception that is thrown in the occurence of
    /// one of these events:
    ///     - Device has no bluetooth
    ///     - Device has bluetooth, but it doesn't work
    ///     - Device is a fake one
    /// </summary>
	public class NoBluetoothOrBrokenException : Exception
	{
        /// <summary>
        /// The inner exception is optional.
        /// </summary>
        public NoBluetoothOrBrokenException(string message, Exception inner = null) : base(message, inner) { }
	}
}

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
        /// Only a message-and-inner constructor exists, so callers must always pass an inner
        /// exception, even if null.
        /// </summary>
        public NoBluetoothOrBrokenException(string message, Exception inner) : base(message, inner) { }
	}
}

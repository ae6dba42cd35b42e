using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is a custom exception
    /// that is thrown when Bluetooth is off.
    /// </summary>
	public class BluetoothOffException : Exception
	{
        /// <summary>
        /// Wraps the failure that revealed Bluetooth was off as the inner exception.
        /// </summary>
        public BluetoothOffException(string message, Exception inner) : base(message, inner) { }
    }
}

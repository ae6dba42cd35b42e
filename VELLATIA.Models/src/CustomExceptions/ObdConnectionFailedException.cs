using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is a custom exception that's thrown when a device's
    /// fails to establish connection with an OBD2 device.
    /// </summary>
	public class ObdConnectionFailedException : Exception
    {
        /// <summary>
        /// Message-only; the failing connection cause is not kept as an inner exception.
        /// </summary>
        public ObdConnectionFailedException(string message) : base(message)
        {
        }
    }
}

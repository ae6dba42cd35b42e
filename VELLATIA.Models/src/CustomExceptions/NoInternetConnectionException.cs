using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is an excetion that is thrown when device's internet connection if off.
    /// </summary>
	public class NoInternetConnectionException : Exception
	{
        /// <summary>
        /// Use this overload when a lower-level failure caused the connection check to fail.
        /// </summary>
        public NoInternetConnectionException(string message, Exception inner) : base(message, inner)
        {
        }
        /// <summary>
        /// Use this overload when no underlying exception exists.
        /// </summary>
        public NoInternetConnectionException(string message) : base(message)
        {

        }
    }
}

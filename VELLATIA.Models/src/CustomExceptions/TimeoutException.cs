using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is an exception that is thrown when an operation times out.
    /// </summary>
	public class TimeoutException : Exception
	{
        public TimeoutException(string message, Exception inner) : base(message, inner)
        {
        }
	}
}

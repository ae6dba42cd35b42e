using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is an exception that is thrown in an occurence of an unexpected server error.
    /// It's a catch-all to a various different types of unexpected server errors.
    /// </summary>
	public class UnexpectedServerErrorException : Exception
	{
        /// <summary>
        /// Keeps the original server failure as the inner exception, so the specific cause stays
        /// available.
        /// </summary>
        public UnexpectedServerErrorException(string message, Exception inner) : base(message, inner)
        {
        }
	}
}

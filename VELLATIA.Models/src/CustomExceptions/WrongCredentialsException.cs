using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is a custom exception that is thrown in the occurence of
    /// unsuccessful login process due to invalid user credentials.
    /// </summary>
	public class WrongCredentialsException : Exception
	{
        /// <summary>
        /// The inner exception holds the failed login response or error behind it.
        /// </summary>
        public WrongCredentialsException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is an exception that is thrown in an occurence of validation failure.
    /// </summary>
	public class ValidationException : Exception
	{
        /// <summary>
        /// The inner exception keeps the failure that triggered validation.
        /// </summary>
        public ValidationException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}

using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is a custom exception
    /// that is thrown when a request is bad.
    /// </summary>
    public class BadRequestException : Exception
    {
        /// <summary>
        /// Keeps the underlying failure as the inner exception for diagnosis.
        /// </summary>
        public BadRequestException(string message, Exception inner) : base(message, inner) { }
    }
}

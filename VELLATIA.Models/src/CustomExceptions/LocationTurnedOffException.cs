using System;

namespace VELLATIA.Models.CustomExceptions
{
    /// <summary>
    /// This class is an excetion that is thrown when device's location is off.
    /// </summary>
    public class LocationTurnedOffException : Exception
    {
        /// <summary>
        /// Message-only; callers cannot attach the cause as an inner exception.
        /// </summary>
        public LocationTurnedOffException(string message) : base(message)
        {
        }
    }
}

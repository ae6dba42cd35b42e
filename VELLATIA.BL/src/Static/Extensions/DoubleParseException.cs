using System;

namespace VELLATIA.BL.Static.Extensions
{
    /// <summary>
    /// Thrown by ToDouble when a text matches no culture's number format.
    /// </summary>
    public class DoubleParseException : Exception
    {
        public DoubleParseException(string message) : base(message)
        {
        }
    }
}

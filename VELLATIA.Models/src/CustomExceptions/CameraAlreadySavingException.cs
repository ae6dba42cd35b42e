/*
 * Wraps a message and an inner exception and defines no members of its own.
 */
using System;

namespace VELLATIA.Models.CustomExceptions
{
    public class CameraAlreadySavingException : Exception
    {
        public CameraAlreadySavingException(string message, Exception inner) : base(message, inner) { }
    }
}

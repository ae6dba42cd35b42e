/*
 * Exception that wraps a message and an inner exception and adds nothing else.
 */
using System;

namespace VELLATIA.Models.CustomExceptions
{
	public class AdapterIdDuplicatedException : Exception
	{
        public AdapterIdDuplicatedException(string message, Exception inner) : base(message, inner)
        {
        }
	}
}

/*
 * Message-only exception; callers can set only its message text.
 */
using System;

namespace VELLATIA.Models.CustomExceptions
{
	public class WrongInstanceRequestException : Exception
	{
        public WrongInstanceRequestException(string message) : base(message)
        {
        }
	}
}

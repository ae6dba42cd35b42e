/*
 * Message-only exception that adds no members beyond the base Exception.
 */
using System;

namespace VELLATIA.Models.CustomExceptions
{
	public class AccelerometerNotAccessibleException : Exception
	{
        public AccelerometerNotAccessibleException(string message) : base(message)
        {
        }
	}
}

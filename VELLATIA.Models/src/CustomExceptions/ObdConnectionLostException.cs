/*
 * Message-only exception with no inner exception and no extra members.
 */
using System;

namespace VELLATIA.Models.CustomExceptions
{
    public class ObdConnectionLostException : Exception
    {
        public ObdConnectionLostException(string message) : base(message)
        {
        }
    }
}

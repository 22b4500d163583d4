/*
 * Exception that only passes a message to its SystemException base.
 */
using System;

namespace MELDARIA.LANVEMEX.Manager
{
    public class InvalidFileFormatException : SystemException
    {
        public InvalidFileFormatException(string message)
            : base(message)
        {
        }
    }
}

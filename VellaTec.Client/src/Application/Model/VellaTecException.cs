/*
 * Defines an application exception whose constructors forward an optional message and causing
 * exception unchanged to the base Exception.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    public class VellaTecException : Exception
    {
        public VellaTecException()
        {
        }

        public VellaTecException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the wrapped cause available as InnerException.
        /// </summary>
        public VellaTecException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

/*
 * Base exception for reporting errors, built from a message alone or from a message plus an inner
 * exception.
 */
using System;

namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions
{
    public class ReportingException : Exception
    {
        public ReportingException(string msg) : base(msg)
        {
        }

        public ReportingException(string msg, Exception inner) : base(msg, inner)
        {
        }
    }
}

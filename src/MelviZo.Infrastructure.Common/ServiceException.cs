/*
 * Exception subclass whose three constructors pass the message and inner exception straight to
 * Exception, so callers can catch it separately.
 */
using System;

namespace MelviZo.Infrastructure.Common
{
    public class ServiceException : Exception
    {
        public ServiceException()
            :base()
        { }

        public ServiceException(string msg)
            : base(msg)
        { }

        public ServiceException(string msg, Exception inner)
            : base(msg, inner)
        { }
    }
}

/*
 * Exception subclass with the three standard constructors forwarding to Exception, so it can be
 * caught apart from other errors.
 */
using System;

namespace MelviZo.Infrastructure.Common
{
    public class SettingsException : Exception
    {
        public SettingsException() 
            : base()
        { }

        public SettingsException(string msg) 
            : base(msg)
        { }

        public SettingsException(string msg, Exception inner)
            :base(msg, inner)
        { }
    }
}

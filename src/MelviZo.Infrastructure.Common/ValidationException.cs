/*
 * Keeps one or more message strings in Messages, not in the base Message, with constructors for a
 * single string, an array, and an optional inner exception.
 */
using System;

namespace MelviZo.Infrastructure.Common
{
    public class ValidationException : Exception
    {
        public string[] Messages { get; }

        /// <summary>
        /// Leaves Messages null.
        /// </summary>
        public ValidationException() 
            : base()
        { }

        public ValidationException(string msg)
            :base()
        {
            Messages = new[] { msg };
        }

        public ValidationException(string[] messages)
            : base()
        {
            // Stores the caller's array reference, and a null argument stays null.
            Messages = messages;
        }

        public ValidationException(string msg, Exception inner)
            : base(string.Empty, inner)
        {
            Messages = new[] { msg };
        }

        public ValidationException(string[] messages, Exception inner)
            : base(string.Empty, inner)
        {
            Messages = messages;
        }
    }
}

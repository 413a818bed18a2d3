/*
 * Exception type for Lexmark errors, with or without a message.
 */
using System;

namespace prironex.lib.Lexmark.Exceptions
{
    public class LexmarkException : Exception
    {
        public LexmarkException() : base() { }
        public LexmarkException(string message) : base(message) { }
    }
}

/*
 * Derived from LightException, so handlers that catch LightException also catch this one.
 */
using System;

namespace Light
{
    public class TriggerException : LightException
    {
        public TriggerException() { }
        public TriggerException(String message) : base(message) { }
        public TriggerException(String message, Exception cause) : base(message, cause) { }
    }
}

/*
 * Base exception of the Light namespace, with the usual empty, message and message-plus-cause
 * constructors.
 */
using System;
namespace Light {
	public class LightException : Exception {

		public LightException() { }
		public LightException(String message) : base(message) { }
		public LightException(String message, Exception cause) : base(message, cause) { }
	}
}

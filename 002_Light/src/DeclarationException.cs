/*
 * Exception raised for invalid type declarations, with optional underlying cause.
 */
using System;

namespace Light
{
	public class DeclarationException : LightException
	{
		public DeclarationException(string message) : base(message) {}
		public DeclarationException(string message, Exception cause) : base(message, cause) {}				
		
	}
}

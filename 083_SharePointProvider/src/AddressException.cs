/*
 * Reports address errors through ErrorBase, with an empty first argument and a message or caught
 * exception.
 */
using System;

namespace SharePointProvider
{
		internal class AddressException : ErrorBase
		{
				public AddressException(string message) : base("", message){}
				public AddressException(Exception innerException) : base("", innerException.Message, innerException){}
		}
}

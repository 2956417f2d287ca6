/*
 * Sealed internal exception with no members of its own; each constructor passes its integer code,
 * message and optional inner exception straight to CodedException.
 */
using SalesforceConnector;
using System;
using System.Runtime.CompilerServices;

namespace SalesforceConnector
{
	internal sealed class RequestException : CodedException
	{
		internal RequestException(int code, string message) : base(code, message)
		{
		}

		internal RequestException(Exception inner, int code, string message) : base(inner, code, message)
		{
		}
	}
}

/*
 * Built the same way as RequestException: a sealed CodedException subclass whose two constructors
 * pass the code, message and optional inner exception on unchanged.
 */
using SalesforceConnector;
using System;
using System.Runtime.CompilerServices;

namespace SalesforceConnector
{
	internal sealed class ResponseException : CodedException
	{
		internal ResponseException(int code, string message) : base(code, message)
		{
		}

		internal ResponseException(Exception inner, int code, string message) : base(inner, code, message)
		{
		}
	}
}

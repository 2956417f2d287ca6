/*
 * Exception for packet errors that carries a numeric code alongside its message.
 */
using System;

namespace App.Keyed
{
	internal class ProtocolException : Exception
	{
		private int code;

		public ProtocolException(int code, string message) : base(message)
		{
			this.code = code;
		}
	}
}

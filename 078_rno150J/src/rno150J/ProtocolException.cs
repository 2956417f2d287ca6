/*
 * Exception that carries a numeric protocol error code alongside its message text.
 */
using System;

namespace rno150J
{
	internal sealed class ProtocolException : System.Exception
	{
		private int code;

		public ProtocolException(int code, string message) : base(message)
		{
			this.code = code;
		}
	}
}

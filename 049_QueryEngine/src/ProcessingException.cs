/*
 * CodecException subtype that passes inner exception, code and message straight to its base.
 */
namespace QueryEngine
{
	using System;
	
	internal sealed class ProcessingException : CodecException
	{
        internal ProcessingException(System.Exception inner, int code, string message) : base(inner, code, message)
        {
        }
	}
}

/*
 * Pairs an exception message and optional inner exception with an integer code; the two-argument
 * constructor passes a null inner exception, and GetCode returns the stored code.
 */
using System;

namespace ExcelCore.Internal
{
	/// <summary>
	/// An exception that carries a numeric code.
	/// </summary>
	internal class CodedException : System.Exception
	{
		public CodedException(System.Exception e, int code, string message) : base(message,e)
		{
			errorCode = code;
		}

		public CodedException(int code,string message) : this(null, code, message)
		{
		}

		public virtual int GetCode()
		{
			return(errorCode);
		}

		public virtual string GetMessage()
		{
			return base.Message;
		}

		private int errorCode = 0;
	}
}

using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// Exception carrying an error code and a message, optionally wrapping an inner exception.
	/// </summary>
	internal sealed class WrappedCodedException : AccountingException
	{
		/// <summary>
		/// Initializes a new instance of the WrappedCodedException class with the specified code and message.
		/// </summary>
		/// <param name="code">The error code.</param>
		/// <param name="message">The error message.</param>
		internal WrappedCodedException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the WrappedCodedException class with an inner exception, error code, and message.
		/// </summary>
		/// <param name="inner">The inner exception.</param>
		/// <param name="code">The error code.</param>
		/// <param name="message">The error message.</param>
		internal WrappedCodedException(Exception inner, int code, string message) : base(inner, code, message)
		{
		}
	}
}

using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// Exception carrying an error code and a message.
	/// </summary>
	internal sealed class SimpleCodedException : AccountingException
	{
		/// <summary>
		/// Initializes a new instance of the SimpleCodedException class with the specified code and message.
		/// </summary>
		/// <param name="code">The error code.</param>
		/// <param name="message">The error message.</param>
		internal SimpleCodedException(int code, string message) : base(code, message)
		{
		}
	}
}

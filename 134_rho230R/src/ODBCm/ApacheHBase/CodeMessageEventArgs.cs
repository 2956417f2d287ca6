using System;

namespace ODBCm.ApacheHBase
{
	/// <summary>
	/// Pairs an integer code with a text message for an event; both are set once in the
	/// constructor.
	/// </summary>
	public class CodeMessageEventArgs : System.EventArgs
	{
		/// <summary>
		/// Never reassigned after construction, so each instance keeps the values it was created
		/// with.
		/// </summary>
		private int code;
		private string message;

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeMessageEventArgs"/> class.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <param name="message">The message.</param>
		public CodeMessageEventArgs(int code,string message)
		{
			this.code=code;
			this.message=message;
		}
	}
}

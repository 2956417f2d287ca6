namespace dvo160b {
	using System;

	/// <summary>
	/// Error raised by the command-line classes; the source names the class that raised it.
	/// </summary>
	internal class CommandLineException : Exception
	{
		internal CommandLineException(string source, string message) : base(message)
		{
			Source = source;
		}

		/// <summary>
		/// Returns the error's message.
		/// </summary>
		internal string g()
		{
			return Message;
		}
	}

}

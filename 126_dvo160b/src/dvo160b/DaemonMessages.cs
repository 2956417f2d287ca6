namespace dvo160b {
	using System;

	/// <summary>
	/// Messages and errors of the remoting daemon.
	/// </summary>
	internal sealed class DaemonMessages
	{
		/// <summary>
		/// Fills the {0}, {1}, ... placeholders of a message with the given values.
		/// </summary>
		internal static string Format(string format, object[] values)
		{
			return String.Format(format, values);
		}

		/// <summary>
		/// Builds the error to throw; the code names the kind of error.
		/// </summary>
		internal static Exception CreateException(string code, string format, object[] values)
		{
			Exception result = new CommandLineException(code, Format(format, values));
			return result;
		}
	}

}

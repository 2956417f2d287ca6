namespace App.Failures
{
	using System;

	internal class DiagnosticLog
	{
		/// <summary>
		/// The flag is false and is never set here, so only the logger path runs.
		/// </summary>
		private static bool ADD_STACK_TRACE_ELEMENT_LOCATIONS_TO_LOGGED_LOG_MESSAGES = false;

		private static Logger logger;

		/// <summary>
		/// Logs the specified action and message information. </summary>
		/// <param name="action"> the action that defines the event being logged </param>
		/// <param name="messages"> the information to show in the log message </param>
		public static void Log(string action, object[] messages)
		{
			if (ADD_STACK_TRACE_ELEMENT_LOCATIONS_TO_LOGGED_LOG_MESSAGES)
			{
				// string.Format does not understand the "%1$-30s" placeholders, so this output
				// holds the pattern text, not the arguments.
				Console.Out.WriteLine(string.Format("%1$-30s, %2$s", action, FormatArguments(messages)));
			}
			if (logger != null)
			{
				logger.L(action, messages);
			}
		}

		/// <summary>
		/// Renders null as "null", an empty array as "[]", and otherwise as "[a, b, c]".
		/// </summary>
		public static string FormatArguments(object[] g)
		{
			if (g == null)
			{
				return "null";
			}
			int iMax = g.Length - 1;
			if (iMax == -1)
			{
				return "[]";
			}

			XmlBuilder b = new XmlBuilder();
			b.Bn('[');
			// No loop condition is needed: the return on the last index ends it, and an empty
			// array has already returned above.
			for (int i = 0;; i++)
			{
				b.Bn(g[i]);
				if (i == iMax)
				{
					return b.Bn(']').ToString();
				}
				b.Bn(", ");
			}
		}
	}
}

using System;
using System.Globalization;

namespace DataProviderSettings
{
	/// <summary>
	/// Builds the provider's error texts.
	/// </summary>
	internal static class ErrorFactory
	{
		/// <summary>
		/// Fills the message's {0}, {1}... with args; a message with no args is returned as it is.
		/// </summary>
		public static string Format(string message, params object[] args)
		{
			if (args == null || args.Length == 0)
				return message;
			return string.Format(CultureInfo.InvariantCulture, message, args);
		}
	}
}

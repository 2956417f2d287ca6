using System;
using System.Globalization;

namespace QueryEngine
{
	internal sealed partial class ErrorFactory
	{
		/// <summary>The message with its {0}-style places filled from args.</summary>
		internal static string Format(string message, object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, message, args);
		}

		/// <summary>
		/// An error of the named kind, such as "ConnectionStringException"; the kind is kept as the
		/// exception's Source.
		/// </summary>
		internal static Exception w(string kind, string message, object[] args)
		{
			Exception error = new ArgumentException(Format(message, args));
			error.Source = kind;
			return error;
		}
	}
}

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

	}
}

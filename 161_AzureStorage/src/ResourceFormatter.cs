using System;
using System.Globalization;

namespace Azure.Storage
{
	/// <summary>
	/// Formats the provider's messages; the English text is used as written.
	/// </summary>
	internal static class ResourceFormatter
	{
		public static string q(string format, object[] args)
		{
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}

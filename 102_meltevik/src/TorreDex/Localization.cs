using System;
using System.Globalization;

namespace TorreDex {
	/// <summary>
	/// Formats the provider's messages; the English text is used as written.
	/// </summary>
	internal static class Localization {
		public static string Format(string format, params object[] args) {
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}

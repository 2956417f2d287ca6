using System;
using System.Globalization;

namespace DataProvider {
	internal static class ErrorFactory5 {
		/// <summary>
		/// Builds, without throwing it, the error of the given code with its message filled from args.
		/// </summary>
		public static Exception d(string code, string message, params object[] args) {
			return new DetailedException(code, q(message, args));
		}

		/// <summary>
		/// Fills the numbered placeholders of a message with the given arguments.
		/// </summary>
		public static string q(string format, params object[] args) {
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}
}

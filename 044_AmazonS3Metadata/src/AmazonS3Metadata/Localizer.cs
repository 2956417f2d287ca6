/*
 * Builds user-facing messages. Localize passes the text through an ITextLocalizer when the
 * process-wide current language is not "en", then fills {0}-style placeholders with string.Format
 * when arguments are given. CreateError wraps the resulting text in an AppException with the given
 * code and optional inner exception.
 */
using System;

namespace AmazonS3Metadata {
	internal class Localizer {
		public static string DefaultLanguage = "en";
		public static string JapaneseLanguage = "jp";
		/// <summary>
		/// Shared by every caller, so SetLanguage changes the language for all later Localize
		/// calls.
		/// </summary>
		private static string currentLanguage = DefaultLanguage;
		public static void SetLanguage(string language) {
			lock (currentLanguage) {
				currentLanguage = language;
			}
		}
		private static string FormatMessage(string format, object[] args) {
			string result = "";
			if (!StringUtils.JJ(format)) {
				result = string.Format(format, args);
			}
			return result;
		}
		/// <summary>
		/// Args must not be null because its Length is read; an empty array skips formatting.
		/// Example: "Rows {0}" with args [5] becomes "Rows 5".
		/// </summary>
		public static string Localize(ITextLocalizer localizer, string text, object[] args) {
			string result = text;
			if (localizer != null && !currentLanguage.Equals(DefaultLanguage)) {
				result = localizer.Fs(currentLanguage, result);
			}
			if (args.Length > 0) {
				result = FormatMessage(result, args);
			}
			return result;
		}
		public static AppException CreateError(ITextLocalizer localizer, string code, string message, object[] args) {
			return CreateError(localizer, code, message, null, args);
		}
		public static AppException CreateError(ITextLocalizer localizer, string code, string message, Exception inner, object[] args) {
			string text = Localize(localizer, message, args);
			AppException error = new AppException(code, text, inner);
			if (inner != null) {
				error.c(StringUtils.yw(inner));
			}
			return error;
		}
	}
}

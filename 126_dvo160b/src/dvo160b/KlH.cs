namespace dvo160b {
	using System;

	/// <summary>
	/// String helpers of the command-line classes.
	/// </summary>
	internal sealed class KlH
	{
		/// <summary>
		/// Fills the {0}, {1}, ... placeholders of a message with the given values.
		/// </summary>
		internal static string Format(string format, string[] values)
		{
			return String.Format(format, values);
		}

		/// <summary>
		/// Returns whether the text is null or empty.
		/// </summary>
		internal static bool IsNullOrEmpty(string text)
		{
			return text == null || text.Length == 0;
		}

		/// <summary>
		/// Returns whether a file exists at the path.
		/// </summary>
		internal static bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		/// <summary>
		/// Appends a line to the log file; nothing is written when no log file is set.
		/// </summary>
		internal static void AppendToLog(string message, string logFile)
		{
			if (IsNullOrEmpty(logFile))
			{
				return;
			}
			try
			{
				System.IO.File.AppendAllText(logFile, message + Environment.NewLine);
			} catch (Exception error)
			{
				throw new CommandLineException("KlH", error.Message);
			}
		}

		/// <summary>
		/// Returns whether both texts are equal, case aside.
		/// </summary>
		internal static bool EqualsIgnoreCase(string first, string second)
		{
			return String.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns the extension of a file name, with its dot.
		/// </summary>
		internal static string GetExtension(string path)
		{
			return System.IO.Path.GetExtension(path);
		}

		/// <summary>
		/// Splits a text at each separator.
		/// </summary>
		internal static string[] Split(string text, string separator)
		{
			return text == null ? null : text.Split(new string[] { separator }, StringSplitOptions.None);
		}

		/// <summary>
		/// Returns the message of an error.
		/// </summary>
		internal static string GetMessage(Exception error)
		{
			return error.Message;
		}
	}

}

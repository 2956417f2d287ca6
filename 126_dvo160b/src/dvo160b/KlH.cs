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
			string result = String.Format(format, values);
			return result;
		}

		/// <summary>
		/// Returns whether the text is null or empty.
		/// </summary>
		internal static bool IsNullOrEmpty(string text)
		{
			bool result = text == null || text.Length == 0;
			return result;
		}

		/// <summary>
		/// Returns whether a file exists at the path.
		/// </summary>
		internal static bool FileExists(string path)
		{
			bool result = System.IO.File.Exists(path);
			return result;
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
			bool result = String.Equals(first, second, StringComparison.OrdinalIgnoreCase);
			return result;
		}

		/// <summary>
		/// Returns the extension of a file name, with its dot.
		/// </summary>
		internal static string GetExtension(string path)
		{
			string result = System.IO.Path.GetExtension(path);
			return result;
		}

		/// <summary>
		/// Splits a text at each separator.
		/// </summary>
		internal static string[] Split(string text, string separator)
		{
			string[] result = text == null ? null : text.Split(new string[] { separator }, StringSplitOptions.None);
			return result;
		}

		/// <summary>
		/// Returns the message of an error.
		/// </summary>
		internal static string GetMessage(Exception error)
		{
			string result = error.Message;
			return result;
		}
	}

}

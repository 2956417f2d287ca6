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
		internal static string Kf(string format, string[] values)
		{
			string result = String.Format(format, values);
			return result;
		}

		/// <summary>
		/// Returns whether the text is null or empty.
		/// </summary>
		internal static bool sb(string text)
		{
			bool result = text == null || text.Length == 0;
			return result;
		}
	}

}

namespace dvo160b {

	/// <summary>
	/// Normalizes command-line tokens.
	/// </summary>
	internal sealed class OptionUtil
	{
		/// <summary>
		/// Strips a leading "--" or "-", so that "--port", "-P" and "port" are matched against
		/// the stored option names.
		/// </summary>
		internal static string StripLeadingHyphens(string name)
		{
			string result = name;
			if (name != null)
			{
				if (name.StartsWith("--"))
				{
					result = name.Substring(2);
				} else if (name.StartsWith("-"))
				{
					result = name.Substring(1);
				}
			}
			return result;
		}

		/// <summary>
		/// Strips one leading and one trailing double quote from an argument value.
		/// </summary>
		internal static string StripLeadingAndTrailingQuotes(string value)
		{
			string result = value;
			if (result.StartsWith("\""))
			{
				result = result.Substring(1);
			}
			if (result.EndsWith("\""))
			{
				result = result.Substring(0, result.Length - 1);
			}
			return result;
		}
	}

}

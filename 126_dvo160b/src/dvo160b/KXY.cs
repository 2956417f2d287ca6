namespace dvo160b {
	using System;

	/// <summary>
	/// Name comparison of the daemon's settings.
	/// </summary>
	internal sealed class KXY
	{
		/// <summary>
		/// Returns whether both names are equal, case aside ("tds" is "TDS").
		/// </summary>
		internal static bool g(string first, string second)
		{
			return String.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}
	}

}

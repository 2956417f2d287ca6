namespace QueryEngine
{
	internal static class MetadataHelper
	{
		/// <summary>The keyword a connection-string key stands for: keys are matched without regard to case.</summary>
		public static string Hy(string key)
		{
			return key == null ? null : key.ToLowerInvariant();
		}

		/// <summary>The trimmed, non-empty pieces of text between separators.</summary>
		public static string[] SplitAndRemoveWhiteSpaces(string text, bool trim, string separator)
		{
			return App.Items.AttributeHelper.A(text, trim, separator);
		}
	}
}

namespace QueryEngine
{
	internal static class MetadataHelper
	{
		/// <summary>The trimmed, non-empty pieces of text between separators.</summary>
		public static string[] SplitAndRemoveWhiteSpaces(string text, bool trim, string separator)
		{
			return App.Items.AttributeHelper.A(text, trim, separator);
		}
	}
}

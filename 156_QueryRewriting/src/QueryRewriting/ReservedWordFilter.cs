/*
 * Returns the first configured dotted keyword that the token from tree.PeekToken matches, or null
 * when none is configured or none matches.
 */
namespace QueryRewriting
{
	internal class ReservedWordFilter : ConnectionOptions {
		internal static char[] SplitChars;

		public override string FindMissingKeyword(TokenCursor tree) {
			string[] dotchars = SapCommandRegistry.ConfigurationOptions.m(OptionKey.DottedKeywords);
			if (dotchars != null) {
				Token node = tree.PeekToken();
				foreach (string keyword in dotchars) {
					if (node.Matches(keyword)) {
						return keyword;
					}
				}
			}
			return null;
		}
	}
}

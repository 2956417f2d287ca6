/*
 * Pairs a path prefix with the text that ResolvePath puts in its place.
 */
namespace QueryEngine {
	internal sealed class PathAlias {
		public readonly string Prefix;
		public readonly string Replacement;

		public PathAlias(string prefix, string replacement) {
			this.Prefix = prefix;
			this.Replacement = replacement;
		}
	}
}

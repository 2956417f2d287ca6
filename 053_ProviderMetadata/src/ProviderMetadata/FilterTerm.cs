/*
 * Pairs a filter node with a TermKind; both query builders record the nodes they cannot translate
 * here as LEGACY.
 */
namespace ProviderMetadata {
	internal class FilterTerm {
		public object Value;

		public TermKind Kind;

		public FilterTerm(object node, TermKind kind) {
			this.Value = node;
			this.Kind = kind;
		}
	}
}

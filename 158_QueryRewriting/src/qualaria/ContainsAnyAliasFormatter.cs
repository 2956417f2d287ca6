/*
 * Subclasses ContainsAnyFormatter and adds nothing, so it formats exactly like its base class.
 */
namespace qualaria {
	internal class ContainsAnyAliasFormatter : ContainsAnyFormatter {
		public ContainsAnyAliasFormatter() : base() { 
		}
	}
}

/*
 * Seals a subclass whose constructor passes both strings unchanged to its base.
 */
#pragma warning disable 1591

namespace rvp220Y {
	sealed class ProviderEntry : FCL {
		public ProviderEntry(string first, string second) : base(first, second) {}
	}
}

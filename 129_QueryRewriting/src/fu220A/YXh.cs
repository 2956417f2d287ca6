/*
 * Pairs an object n with a Wur code S; the filter translators create one with code 1 for each node
 * they cannot express.
 */
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	internal class YXh {
		public object n;
		public Wur S;
		public YXh(object n, Wur S) {
			this.n = n;
			this.S = S;
		}
	}
}

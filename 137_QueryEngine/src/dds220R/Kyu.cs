/*
 * Returns the base class's wo result, cast to KyK, wrapped in a new Kyx.
 */
namespace dds220R {
	internal sealed class Kyu:KyR {
		public Kyu(Kyq owner, KFI settings):base(owner, settings) {
		}

		public override KTG wo(KFN context, qPR node) {
			// The cast throws InvalidCastException if the base result is not a KyK.
			KyK inner = (KyK)base.wo(context, node);
			KTG result = new Kyx(inner);
			return result;
		}
	}
}

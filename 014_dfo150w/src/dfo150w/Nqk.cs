/*
 * Returns a new Nqw as the vh on every Aw call.
 */
namespace dfo150w {
	internal sealed class Nqk : ER {
		public override vh Aw() {
			vh provider = new Nqw();
			return provider;
		}
	}
}

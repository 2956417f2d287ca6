/*
 * Produces text for an rF by passing it and U to rx.
 */
namespace belmelia {
	class rF : re {
		internal int U = 1;

		internal rF() {}

		public override string ToString() {
			rx sB = new rx(this, U);
			return sB.ToString();
		}
	}
}

/*
 * Holds W, which EUW.V sets from the USE reply's g().
 */
namespace fensato {

	internal sealed class SessionState {

		public string W;

		public SessionState() {
			W = null;
		}
	}
}

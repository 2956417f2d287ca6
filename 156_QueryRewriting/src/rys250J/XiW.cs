/*
 * XiY subclass that hands v and nfx calls to the Xij given to its constructor, while the TURN
 * client work comes from XiY.
 */
namespace rys250J
{
	sealed class XiW : XiY {

		private Xij tuzG = null;

		public XiW(Xij tuzG, Xeg eventListener, object source) : base(eventListener, source) {
			this.tuzG = tuzG;
		}

		public override void v(int port, string encoding) {
			tuzG.v(port, encoding);
		}

		public override void nfx() {
			tuzG.nfx();
		}

		public override void xf(int transaction_level, byte[] message, bool skip, bool[] returned) {
			xf(transaction_level, message, skip, returned);
		}
	}
}

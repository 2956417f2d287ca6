/*
 * Prefixes the names of outgoing messages of type 1 or 4 with R and ":"; other messages pass
 * through unchanged.
 */
using fi240Q;
namespace fi240Q {
	internal partial class hYt : hYK {
		public override void Hb(hYh message) {
			switch (message.y()) {
				case (hYC)1:
				case (hYC)4:
					base.Hb(new hYh(string.Concat(this.R, C, message.k()), message.y(), message.w()));
				break;
				default:
					base.Hb(message);
				break;
			}
		}

		static hYt() {
			C = ":";
		}

	}
}

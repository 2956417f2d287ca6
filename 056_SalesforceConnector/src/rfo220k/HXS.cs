/*
 * oM registers this instance on the handler as HXH; oE passes null instead.
 */
namespace rfo220k {
	internal class HXS : HUB, HXH {
		protected internal override void oM(HUN handler) {
			handler.O((HXH)this);
		}

		protected internal override void oE(HUN handler) {
			handler.O((HXH)null);
		}
	}
}

/*
 * oM registers this instance on the handler as HUf; oE passes null to clear it.
 */
namespace rfo220k {
	internal class HXO : HUB, HUf, HSB {
		protected internal override void oM(HUN handler) {
			handler.e((HUf)this);
		}

		protected internal override void oE(HUN handler) {
			handler.e((HUf)null);
		}

		public virtual void uy(int index, long position, int count, byte[] data) {
			byte[] arrayOfByte = data;
			// Ignores position and count, passing all of data from offset 0.
			base.uy(index, arrayOfByte, 0, data.Length);
		}
	}
}

/*
 * Passes every public call on to the same-named member of Q; only vtE does extra work, handling a
 * nonzero h before forwarding the item.
 */
namespace alviNor {
	internal sealed class tsx : tCi, tsR {
		public void vtO(bool enabled) {
			this.Q.vtO(enabled);
		}
		public void vtl(bool enabled) {
			this.Q.vtl(enabled);
		}
		public override void vNd() {
			// The base class runs its vNd before Q's.
			base.vNd();
			this.Q.vNd();
		}
		public void vtE(tCL item) {
			bool noPending=h==0L;
			if (!noPending) {
				v.n(h);
				o.o(h);
				this.Q.vtW(h);
				this.Q.G();
				// Resetting h to zero makes the next vtE skip this block until h is set again.
				h=0L;
			}
			this.Q.vtE(item);
		}
		public void by(byte[] buffer, int offset, int count) {
			this.Q.by(buffer, offset, count);
		}
		public void Sr(int value) {
			this.Q.Sr(value);
		}
		public void vtr(int value) {
			this.Q.vtr(value);
		}
		public void vtA() {
			this.Q.vtA();
		}
		public void vty() {
			this.Q.vty();
		}
		public void vtd(string text) {
			this.Q.vtd(text);
		}
		public void vtW(long position) {
			this.Q.vtW(position);
		}
	}
}

/*
 * Holds a stop flag that U sets; volatile so other threads see the write.
 */
namespace jwo230I {
	internal class DMx {
		private volatile bool stopRequested = false;

		public void U() {
			this.stopRequested = true;
		}
	}
}

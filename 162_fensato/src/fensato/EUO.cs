/*
 * Pool of stream ids, filled with 0 through 127 and guarded by one lock. K returns -1 when the
 * pool's dH() is not positive, and U passes an id back through r.
 */
namespace fensato {

	internal sealed class EUO {

		private VJI<short> freeIds;
		private object syncRoot = new object();

		public EUO() {
			freeIds = new VJI<short>();
			for (short id = 0; id <= 127; id++) {
				freeIds.Add(id);
			}
		}

		public short K() {
			lock (syncRoot) {
				if (freeIds.dH() > 0) {
					short id = freeIds.AR(0);
					freeIds.Q(0);
					return id;
				}

				return -1;
			}
		}

		public bool j() {
			lock (syncRoot) {
				return freeIds.dH() == 0;
			}
		}

		public void U(short streamId) {
			lock (syncRoot) {
				freeIds.r(0, streamId);
			}
		}
	}
}

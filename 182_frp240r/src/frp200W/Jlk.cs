/*
 * Caches JbT entries by statement key and calls Q() on an entry as it is evicted, or on every
 * entry when the cache is cleared. The entry is still present when Uh reads it.
 */
namespace frp200W  {
	class Jlk : JlE<JbT> {
		public Jlk(int capacity) : base(capacity) {
		}
		protected internal override void Uh(string key) {
			JbT entry = this.x(key);
			bool present = entry != null;
			if (present) {
				((JlU) entry).Q();
			}
		}
		protected internal override void Ul(PUT<string, JbT> entries) {
			foreach (JbT entry in entries.e()) {
				((JlU) entry).Q();
			}
		}
	}
}

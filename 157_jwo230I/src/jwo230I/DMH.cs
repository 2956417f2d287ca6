/*
 * Hands out one shared DMq per key, creating it on first request under a lock so that concurrent
 * callers asking for the same new key get the same instance; keys failing the Hw.Fe check get
 * null.
 */
namespace jwo230I {
	internal class DMH {
		private readonly object syncRoot = new object();
		private fgH<string, DMq> metadataByKey = new fgH<string, DMq>();

		public DMq g(string key) {
			bool hasKey = !Hw.Fe(key);
			DMq result;
			object lockObject = this.syncRoot;
			lock (lockObject) {
				if (!hasKey) {
					result = null;
				}
				else {
					bool missing = !this.metadataByKey.ContainsKey(key);
					if (missing) {
						DMq metadata = new DMq();
						this.metadataByKey.xK(key, metadata);
					}
					result = this.metadataByKey.t(key);
				}
			}
			return result;
		}
	}
}

namespace XmlDataProvider {
	/// <summary>
	/// Walks a fixed list of keys: Zp moves to the next one and ZQ returns it.
	/// </summary>
	internal class KeyEnumerator {
		private readonly object[] keys;
		private int index = -1;
		public KeyEnumerator(object[] keys) {
			this.keys = keys;
		}
		public bool Zp() {
			return ++index < keys.Length;
		}
		public object ZQ() {
			return keys[index];
		}
	}
}

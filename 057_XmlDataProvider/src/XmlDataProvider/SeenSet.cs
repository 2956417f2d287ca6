using System.Collections.Generic;

namespace XmlDataProvider {
	/// <summary>
	/// A map of names to values that keeps the order the names were first set in.
	/// </summary>
	internal class SeenSet {
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly List<string> order = new List<string>();
		public void G(string key, object value) {
			if (!values.ContainsKey(key)) {
				order.Add(key);
			}
			values[key] = value;
		}
		public object H(string key) {
			object value;
			return values.TryGetValue(key, out value) ? value : null;
		}
		public bool ContainsKey(string key) {
			return values.ContainsKey(key);
		}
		public void Remove(string key) {
			if (values.Remove(key)) {
				order.Remove(key);
			}
		}
		public int T() {
			return order.Count;
		}
		public KeyEnumerator S() {
			return new KeyEnumerator(order.ToArray());
		}
	}
}

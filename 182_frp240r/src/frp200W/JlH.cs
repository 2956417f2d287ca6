/*
 * Narrows the FIFO cache to string keys: UJ lowercases each key before use, and UP rejects null or
 * empty keys, so "Select" and "select" share one entry.
 */
using System;
namespace frp200W  {
	class JlH<TValue> : JlQ<string, TValue> {
		public JlH(int capacity) : base(capacity) {
		}
		protected internal override string UJ(string key) {
			string result = key == null ? null : key.ToLower();
			return result;
		}
		protected internal override bool UP(string key) {
			bool valid = key != null && key.Length > 0;
			return valid;
		}
	}
}

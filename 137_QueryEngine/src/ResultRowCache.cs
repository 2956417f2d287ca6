/*
 * Keeps CachedRow objects keyed by integer index and hands every row one shared converter. Put
 * replaces any existing entry, Get returns null for a missing index, and Remove ignores missing
 * ones.
 */
using System;

namespace QueryEngine {
	internal class ResultRowCache {
		private SyncHashtable<int, CachedRow> rows;
		private FunctionHelpers converter;

		public ResultRowCache() {
			this.rows = new SyncHashtable<int, CachedRow>();
		}

		public void Put(int index, object[] values) {
			CachedRow row;
			// Null values are ignored, and the existing entry, if any, stays in place.
			bool skip = values == null;
			if (!skip) {
				skip = !this.Contains(index);
				if (!skip) {
					this.Remove(index);
				}

				// A replacement row starts with fresh assigned flags, so earlier SetValue marks
				// for that index are lost.
				row = new CachedRow(this, values);
				this.rows.Put(index, row);
			}
		}

		public void Remove(int index) {
			bool missing = !this.Contains(index);
			if (!missing) {
				this.rows.Remove(index);
			}
		}

		public bool Contains(int index) {
			bool result;
			bool missing = !this.rows.ContainsKey(index);
			if (!missing) {
				result = true;
			} else {
				result = false;
			}

			return result;
		}

		public CachedRow Get(int index) {
			CachedRow result;
			bool missing = !this.Contains(index);
			if (!missing) {
				result = this.rows.Get(index);
			} else {
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Created on first use and then reused by all rows of this cache.
		/// </summary>
		internal FunctionHelpers GetConverter() {
			FunctionHelpers result;
			bool exists = !(this.converter == null);
			if (!exists) {
				this.converter = new FunctionHelpers();
			}

			result = this.converter;
			return result;
		}
	}
}

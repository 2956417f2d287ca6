/*
 * One cached row of values addressed by zero-based index, with a parallel flag array that marks
 * which slots SetValue has written. GetValue converts a non-null value to the requested type code
 * using the converter shared through the owning ResultRowCache.
 */
using System;

namespace QueryEngine {
	internal class CachedRow {
		private object[] values;
		/// <summary>
		/// Same length as values; a slot becomes 1 only through SetValue, so values passed to the
		/// constructor read as unassigned in HasValue.
		/// </summary>
		private byte[] assigned;
		private ResultRowCache cache;

		public CachedRow(ResultRowCache cache, object[] values) {
			this.cache = cache;
			this.values = values;
			this.assigned = new byte[values.Length];
		}

		public bool HasValue(int index) {
			bool result;
			bool outOfRange = index <= -1 || !(index < this.assigned.Length);
			if (!outOfRange) {
				result = this.assigned[index] == 1;
			} else {
				result = false;
			}

			return result;
		}

		public object GetValue(int index, int dataType) {
			object value;
			FunctionHelpers converter;
			bool outOfRange = index <= -1 || !(index < this.assigned.Length);
			if (!outOfRange) {
				value = this.values[index];
				// Null values and type -99 are returned unchanged, and type codes not listed below
				// also fall through to the raw value.
				bool convert = value != null && !(dataType == -99);
				if (!convert) {
					return value;
				}

				converter = this.cache.GetConverter();
				switch (dataType) {
					case 3: return converter.ToBoolean(value, false);
					case 2: return converter.ToInt32(value, 0);
					case 10: return converter.ToInt16(value, 0);
					case 11: return converter.ToByte(value, 0);
					case 12: return converter.ToInt64(value, 0L);
					case 8: return converter.ToDouble(value, 0.0);
					case 15: return converter.ToSingle(value, 0f);
					case 16: return converter.ToDateTime(value, null);
					case 5: return converter.ToDecimal(value, null);
					default: return value;
				}
			}

			throw new CdcException("ResultSetCacheRow",
				ErrorFactory2.Format("Index out of range: The index must be between 1 and {0}.",
					new object[]{ this.assigned.Length }));
		}

		public void SetValue(int index, object value) {
			// Out-of-range indexes are ignored without error, while GetValue throws for them.
			bool outOfRange = -1 >= index || !(index < this.values.Length);
			if (!outOfRange) {
				this.values[index] = value;
				this.assigned[index] = 1;
			}
		}
	}
}

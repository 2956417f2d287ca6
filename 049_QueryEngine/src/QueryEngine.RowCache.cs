using System;

namespace QueryEngine {
	/// <summary>
	/// This class stores row values.
	/// </summary>
	internal class RowCache {
		public RowCache() {
			this.rows = new SynchronizedTable<int, CachedRow>();
		}

		/// <summary>
		/// Stores a row with row number in the cache
		/// </summary>
		/// <param name="row"></param>
		/// <param name="objectValues"></param>
		public void AddRow(int row, object[] objectValues) {
			// A null array is ignored, leaving any earlier copy of that row in place.
			if (objectValues != null) {
				if (this.ContainsRow(row)) {
					this.RemoveRow(row);
				}

				CachedRow cachedRow = new CachedRow(this, objectValues);
				this.rows.Swap(row, cachedRow);
			}
		}

		/// <summary>
		/// Deletes the row from the cache
		/// </summary>
		/// <param name="row"></param>
		public void RemoveRow(int row) {
			if (this.ContainsRow(row)) {
				this.rows.RemoveItem(row);
			}
		}

		/// <summary>
		/// Returns if the row is cached or not
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public bool ContainsRow(int row) {
			bool contains;
			// The key is boxed to object before lookup.
			if (this.rows.ContainsKey((object)row)) {
				contains = true;
			} else {
				contains = false;
			}

			return contains;
		}

		/// <summary>
		/// Returns the values of a row
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public CachedRow GetRow(int row) {
			CachedRow cachedRow;
			if (this.ContainsRow(row)) {
				cachedRow = this.rows.GetItem(row);
			} else {
				cachedRow = null;
			}

			return cachedRow;
		}

		/// <summary>
		/// Returns the value converter, which is created on first use.
		/// </summary>
		internal ValueConverter3 GetConverter() {
			// Created lazily and not locked, so concurrent first calls can each create a
			// converter.
			if (converter == null) {
				converter = new ValueConverter3();
			}

			return converter;
		}

		private SynchronizedTable<int, CachedRow> rows;
		private ValueConverter3 converter;
	}

	/// <summary>
	/// This class stores the values of a row
	/// </summary>
	internal class CachedRow {
		public CachedRow(RowCache cache, object[] values) {
			this.cache = cache;
			this.values = values;
			// The flags start at zero, so a row built from existing values reports no cell as set
			// until SetValue is called.
			setFlags = new byte[values.Length];
		}

		/// <summary>
		/// Returns if the value of the column has been set
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		public bool IsValueSet(int columnIndex) {
			bool isSet;
			if (columnIndex > -1 && columnIndex < setFlags.Length) {
				isSet = setFlags[columnIndex] == 1;
			} else {
				isSet = false;
			}

			return isSet;
		}

		/// <summary>
		/// Retrieves the content of the cell with index 'columnIndex' with conversion if neccessary.
		/// else return the object
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <param name="conversionType"></param>
		/// <returns></returns>
		public object GetValueAs(int columnIndex, int conversionType) {
			if (columnIndex <= -1 || columnIndex >= setFlags.Length) {
				// The message reports the bad index, not the upper bound, though it speaks of a
				// range from 1.
				throw new SinkException("ResultSetCacheRow", ErrorFactory.Format("Index out of range: The index must be between 1 and {0}.", new object[] { columnIndex }));
			}

			object value = this.values[columnIndex];
			// A null value is returned unconverted whatever type is requested.
			if (value == null || conversionType == -99) {
				return value;
			}

			// Throws if the row was created without a cache, as the update row is, and a
			// conversion is requested.
			ValueConverter3 converter = cache.GetConverter();
			object result;
			switch (conversionType) {
			case 3:
				result = converter.ToBoolean(value, false);
				break;
			case 2:
				result = converter.ToByte(value, 0);
				break;
			case 10:
				result = converter.ToInt16(value, 0);
				break;
			case 11:
				result = converter.ToInt32(value, 0);
				break;
			case 12:
				result = converter.ToInt64(value, 0L);
				break;
			case 8:
				result = converter.ToDouble(value, 0d);
				break;
			case 15:
				result = converter.ToSingle(value, 0f);
				break;
			case 16:
				result = converter.ToText(value, null);
				break;
			case 5:
				result = converter.ToDateTimeValue(value, null);
				break;
			default:
				result = value;
				break;
			}

			return result;
		}

		/// <summary>
		/// Overwrites the old value at position 'columnIndex' with 'value'
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <param name="value"></param>
		public void SetValue(int columnIndex, object value) {
			// Out-of-range indexes are ignored silently, unlike GetValueAs, which throws.
			if (columnIndex > -1 && columnIndex < this.values.Length) {
				this.values[columnIndex] = value;
				setFlags[columnIndex] = 1;
			}
		}

		private object[] values;

		/// <summary>
		/// One byte per column; each byte indicates whether the corresponding column has been set.
		/// </summary>
		private byte[] setFlags;
		private RowCache cache;
	}
}

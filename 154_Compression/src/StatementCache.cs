using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Timers;
using System.Runtime.CompilerServices;

namespace Compression
{
	/// <summary>
	/// Sparse list of descriptors by index; highestIndex is -1 when empty, and slots may hold null.
	/// </summary>
	internal sealed class StatementCache : IEnumerable, ICloneable {
		private ArrayList items;
		private int highestIndex;
		private Connection2 connection;
		public StatementCache(Connection2 parent) {
			ResetItems();
			connection = parent;
		}

		public Statement GetOrCreate(int rowIndex, bool forInitialLoad) {
			// Growing up to rowIndex + 1 slots keeps rowIndex a valid position even after Truncate
			// raised highestIndex above the list length.
			if ((rowIndex >= items.Count)) {      //increase the size of the list
				items.AddRange(new object[rowIndex + 1 - items.Count]);
				InvalidateEnumerator();
			}

			Statement result = items[rowIndex] as Statement;
			// A lookup with forInitialLoad false never creates an entry and can return null.
			if ((result == null && forInitialLoad)) {     //nothing is there yet
				items[rowIndex] = (object)new Statement(connection, rowIndex);
				result = items[rowIndex] as Statement;
				InvalidateEnumerator();
			}

			if ((rowIndex > highestIndex)) {       //track the highest index
				highestIndex = rowIndex;
			}
			return result;
		}

		public void Release(int rowIndex) {
			// Index 0 is never released by this method.
			if (rowIndex > 0 && rowIndex < items.Count) {
				items[rowIndex] = null;

				int i;
				// Scans down to find the last non-null slot; if only slot 0 or nothing remains,
				// highestIndex ends at 0 either way.
				for (i = items.Count - 1; i > 0; i--) {
					if (items[i] != null) {
						break;
					}
				}
				InvalidateEnumerator();
				highestIndex = i;
				if (highestIndex < 1) {
					highestIndex = 0;
				}
			}
		}

		public void Reset() {
			ResetItems();
		}

		public int HighestIndex() {
			return highestIndex;
		}

		public void Truncate(int value) {
			highestIndex = value;
			// Clearing starts at value + 1, so only slots above the new highestIndex are emptied.
			for (int i = value + 1; i < items.Count; i++) {
				items[i] = null;
			}
			InvalidateEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			// Each call returns its own enumerator, so two loops over the cache at once keep
			// separate positions.
			return items.GetEnumerator();
		}

		/// <summary>
		/// Descriptors are cloned one by one, but each clone still shares its pending byte list
		/// with the source.
		/// </summary>
		public object Clone() {
			StatementCache clone = new StatementCache(connection);
			clone.highestIndex = highestIndex;
			clone.items = new ArrayList();
			for (int i = 0; i < items.Count; i++) {
				object itm = items[i];
				if (itm is Statement) {
					clone.items.Add((itm as Statement).Clone() as Statement);
				} else {
					clone.items.Add(itm);
				}
			}
			clone.InvalidateEnumerator();
			return clone;
		}

		private IEnumerator enumerator;
		private void InvalidateEnumerator() {
			enumerator = null;
		}
		private void ResetItems() {

			if (this.items == null) {
				this.items = new ArrayList();
			}
			this.items.Clear();
			InvalidateEnumerator();
			this.highestIndex = -1;
		}
	}
}

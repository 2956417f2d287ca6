/*
 * Orders column IDs by the integer each ID maps to in a Hashtable, and hands every key of that
 * table to the base comparer as its value list.
 */
using System.Collections;

namespace TwitterConnector {
	/// <summary> Sort strategy for column IDs.
	/// </summary>
	internal sealed class HashtableComparer  : ComparerBase<string> {
		private Hashtable columnOrder = null;

		public HashtableComparer(Hashtable order) : base(new string[0]) {
				IEnumerator keys = order.Keys.GetEnumerator();
                while (keys.MoveNext()) {
					object key = keys.Current;
					brs.Add((string) key);
				}
			columnOrder = order;
		}

		/// <summary>
		/// Both IDs must be keys of the table, since a missing key gives null and the unboxing cast
		/// throws; with a→1 and b→3, Iy(a, b) returns -1.
		/// </summary>
		public override int Iy(string left, string right) {
				int leftOrder = (int) columnOrder[left];
				int rightOrder = (int) columnOrder[right];
				if (leftOrder > rightOrder) {
					return 1;
				}
				if (leftOrder < rightOrder) {
					return -1;
				}
				return 0;
		}

		protected internal override string Lx(string value) {
			string name = null;
			
			return name;
		}
	}
}

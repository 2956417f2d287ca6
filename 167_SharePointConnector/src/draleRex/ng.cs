/*
 * Orders RnJ rows by their ColumnName value using string CompareTo, and returns that value from
 * fB; a KP thrown during lookup leaves the result at 0 or an empty string.
 */
using System;

namespace draleRex {
	internal class ng : JE<RnJ> {
		public override int WZ(RnJ left, RnJ right) {
			int result = 0;
			// A null on either side yields 0, so a null row compares equal to every row.
			bool comparable = left != null && right != null;
			if (comparable) {
				string[] keys = new string[] { "ColumnName" };

				try {
					for (int index = 0; index < keys.Length; ++index) {
						string leftValue = left.jj(keys[index]);
						string rightValue = right.jj(keys[index]);
						result = leftValue.CompareTo(rightValue);
						if (result != 0) {
							break;
						}
					}
				} catch (KP) {
				}
			}

			return result;
		}

		protected internal override string fB(RnJ row) {
			string name;
			try {
				name = row.jj("ColumnName");
				return name;
			} catch (KP) {
				return "";
			}
		}
	}
}

/*
 * Wraps a reader and counts down MoveNext calls. Once the count reaches zero, string values of
 * columns that are not signed read back as "N/A-Trial Version", cut to the column's scale.
 */
using System;

namespace QueryRewriting {
	internal class TrialCursor : RowSource {
		private int remainingRows = 0;

		public TrialCursor(DataReaderWrapper reader, int rowLimit) : base(reader) {
			remainingRows = rowLimit;
		}

		/// <summary>
		/// The counter stops at 0. With a limit of 3, it reaches 0 on the third call, so rows one
		/// and two read normally and later rows are masked.
		/// </summary>
		public override bool MoveNext() {
			if (remainingRows > 0) {
				remainingRows--;
			}
			bool result = base.MoveNext();
			return result;
		}

		public override object GetValue(int index) {
			object value = base.GetValue(index);
			if (remainingRows == 0 && value is string) {
				ColumnDescriptor[] col = base.GetColumns();
				if (col != null && index < col.Length) {
					ColumnDescriptor colDesc = col[index];
					if (!colDesc.IsSigned()) {
						value = "N/A-Trial Version";
						// Scale bounds the text, so a scale of 5 gives "N/A-T".
						if (colDesc.GetScale() < "N/A-Trial Version".Length) {
							value = "N/A-Trial Version".Substring(0, colDesc.GetScale());
						}
					}
				}
			}
			object value2 = value;
			return value2;
		}

	}
}

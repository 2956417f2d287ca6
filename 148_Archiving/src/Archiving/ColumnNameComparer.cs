/*
 * Orders config sources by their ColumnName value and reads that value back for a given source.
 * Compare returns 0 when either side is null. Both methods absorb LogException: Compare keeps the
 * last comparison result, and GetColumnName returns an empty string.
 */
using System;

namespace Archiving {
    internal class ColumnNameComparer : IndexedList<IConfigSource> {
        public override int Compare(IConfigSource left, IConfigSource right) {
            if (left != null && right != null) {
                string[] array = new string[]
                {
                    "ColumnName"
                };
                int num = 0;
                try {
                    int num2 = 0;
                    // The loop stops at the first key whose values differ; with a single key, the
                    // result is simply the ColumnName comparison.
                    while (num2 < array.Length && (num = left.pi(array[num2]).CompareTo(right.pi(array[num2]))) == 0) {
                        num2++;
                    }
                } catch (LogException) {
                }
                return num;
            }
            return 0;
        }

        protected internal override string GetColumnName(IConfigSource source) {
            string result;
            try {
                result = source.pi("ColumnName");
            } catch (LogException) {
                result = "";
            }
            return result;
        }
    }
}

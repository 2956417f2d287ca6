/*
 * Stores pairs of strings in two parallel lists. AddPair appends one value to each list, the
 * getters read by index, and ClearAll empties both.
 */
using System;

namespace DataProvider {
    internal sealed class ColumnPair: System.ICloneable {
        private ValueList leftValues = new ValueList();
        private ValueList rightValues = new ValueList();

        public void AddPair(string left, string right) {
            leftValues.AddItem(left);
            rightValues.AddItem(right);
        }

        public string GetLeftValue(int index) {
            string result;
            // An index below zero, or at or beyond the count, yields an empty string instead of an
            // error; for example, with two pairs stored, index 2 returns "".
            bool outOfRange = index <= -1 || !(index < leftValues.GetCount());

            if (!outOfRange) {
                result = leftValues.GetItem(index);
            } else {
                result = "";
            }

            return result;
        }

        public string GetRightValue(int index) {
            string result;
            bool outOfRange = index <= -1 || !(index < rightValues.GetCount());

            if (!outOfRange) {
                result = rightValues.GetItem(index);
            } else {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Counts the left list only, which matches the right because AddPair and ClearAll change
        /// both lists.
        /// </summary>
        public int GetCount() {
            int result = leftValues.GetCount();

            return result;
        }

        public void ClearAll() {
            leftValues.ClearItems();
            rightValues.ClearItems();
        }

        /// <summary>
        /// The copy shares both lists with the original, so AddPair or ClearAll on either one
        /// affects the other.
        /// </summary>
        public object Clone() {
            object result = this.MemberwiseClone();

            return result;
        }
    }
}

/*
 * Walks a flat string array from list.GetMetadata() as consecutive records of 19 fields each, and
 * reads fields of the current record by index.
 */
using System;

namespace DataProvider
{
    internal class RecordReader2 {
        private const int FieldCount = 19;

        private string[] values;
        private int offset;

        public RecordReader2(INameList list) {
            values = list.GetMetadata();
            // Starting one record before zero makes the first MoveNext land on offset 0.
            offset = -FieldCount;
        }

        public bool MoveNext() {
            if (values == null) {
                return false;
            }
            int next = offset + FieldCount;
            if (next >= values.Length) {
                return false;
            }
            offset = next;
            return true;
        }

        public bool ReadFlag() {
            try {
                // Field 8 is read as a flag that defaults to true, including when parsing throws.
                return StringUtil.tX(ValueAt(8), true);
            } catch (Exception) {
                return true;
            }
        }

        public string ValueAt(int index) {
            // An index outside 0-18 returns null instead of reading a neighbouring record.
            if (index > -1 && index < FieldCount) {
                return values[offset + index];
            }
            return null;
        }
    }
}

/*
 * Keeps two Suc lists, keys and values, that are read by matching index. Each lookup checks
 * against its own list's length and returns an empty string when the index is out of range.
 */
using System;
using System.Transactions;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Cryptography;
namespace rxo220u {
    internal sealed class StringPairTable  : ICloneable  {
        private Suc keys = new Suc();
        private Suc values = new Suc();
        internal static byte[] Data;
        public String GetKey(int index) {
            var result = default(String);
            // With three keys, an index of 3 or -1 fails this check and returns an empty string
            // rather than throwing.
            var outOfRange = index <= -1 || !(index <keys.l());
            if (!outOfRange) {
                result = this.keys.E(index);
            } else {
                result = "";
            }
            return result;
        }
        public String GetValue(int index) {
            var result = default(String);
            var outOfRange = index <= -1 || !(index <values.l());
            if (!outOfRange) {
                result = this.values.E(index);
            } else {
                result = "";
            }
            return result;
        }
        public int GetCount() {
            // Counts only the key list. GetValue checks the length of the value list separately.
            var count = this.keys.l();
            return count;
        }
        public void Clear() {
            this.keys.b();
            this.values.b();
        }
        public Object Clone() {
            // The copy is shallow and shares both lists, so Clear on either object empties them
            // for both.
            var copy = this.MemberwiseClone();
            return copy;
        }
    }
}

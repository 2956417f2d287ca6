using System.Collections;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Typed hashtable whose writes go through a synchronized view of itself.
    /// </summary>
    /// <typeparam name="TKey">The key type.</typeparam>
    /// <typeparam name="TValue">The value type.</typeparam>
    public class SyncHashtable<TKey, TValue> : Hashtable {
        private readonly Hashtable synchronizedView;

        /// <summary>
        /// Creates an empty table.
        /// </summary>
        public SyncHashtable() {
            this.synchronizedView = Hashtable.Synchronized(this);
        }

        /// <summary>
        /// Gets the value stored for one key.
        /// </summary>
        /// <returns>The value stored for the key.</returns>
        /// <param name="key">The key to look up. Should not equal null.</param>
        public TValue GetValue(TKey key) {
            object stored = this[key];
            return stored == null ? default(TValue) : (TValue) stored;
        }

        /// <summary>
        /// Stores a value and returns the one it replaces.
        /// </summary>
        /// <param name="key">Should not equal null.</param>
        /// <param name="value">May equal null.</param>
        /// <returns>The previous value, or the default value if there was none.</returns>
        public virtual TValue SetValue(TKey key, TValue value) {
            object previous = this[key];
            this.synchronizedView[key] = value;
            TValue result;
            if (previous != null) {
                result = (TValue) previous;
            } else {
                TValue empty = default(TValue);
                result = empty;
            }
            return result;
        }

        /// <summary>
        /// Removes a key and returns its value.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        /// <returns>The value formerly associated with the key, or the default value if there was none.</returns>
        public TValue RemoveValue(TKey key) {
            object previous = this[key];
            this.synchronizedView.Remove(key);
            TValue result;
            if (previous != null) {
                result = (TValue) previous;
            } else {
                TValue empty = default(TValue);
                result = empty;
            }
            return result;
        }

        /// <summary>
        /// Returns the number of entries in this table.
        /// </summary>
        /// <returns>The number of entries.</returns>
        public int GetCount() {
            return this.Count;
        }

        public override object Clone() {
            SyncHashtable<TKey, TValue> copy = new SyncHashtable<TKey, TValue>();
            IDictionaryEnumerator entries = this.GetEnumerator();
            while (entries.MoveNext()) {
                copy.Add(entries.Key, entries.Value);
            }
            return copy;
        }
    }
}

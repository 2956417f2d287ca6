/*
 * Holds a capacity and two TypedLists, one for keys and one for values, each created with that
 * capacity as its initial size; the parameterless constructor uses 20.
 */
namespace SqlCommandTranslation {
    internal class PairedQueue<TKey, TValue> {
        private int capacity;
        private TypedList<TKey> keys;
        private TypedList<TValue> values;
        /// <summary>
        /// デフォルトの容量でインスタンスを構築します。
        /// </summary>
        public PairedQueue() : this(20) {
        }

        /// <summary>
        /// 指定された容量でインスタンスを構築します。
        /// </summary>
        public PairedQueue(int a) {
            capacity = a;
            keys = new TypedList<TKey>(a);
            values = new TypedList<TValue>(a);
        }
    }
}

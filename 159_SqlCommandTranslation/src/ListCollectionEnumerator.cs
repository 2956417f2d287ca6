/*
 * Walks a ListCollection by index, starting at -1 so that the first MoveNext lands on item 0. Each
 * MoveNext checks CountItems again, so the walk sees the list's current length. After MoveNext
 * returns false, and after Reset, Current still holds the last item read, because only the index
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace SqlCommandTranslation {
    /// <summary>
    /// LeafInfoリスト使用のイテレータクラス
    /// </summary>
    internal class ListCollectionEnumerator<T> : IEnumerator<T>, IDisposable, IEnumerator {

        private ListCollection<T> list;
        private int index;
        private T current;

        public ListCollectionEnumerator(ListCollection<T> a) {
            list = a;
            index = -1;
            current = default(T);
        }

        public bool MoveNext() {
            bool _;
            // Repeated calls past the end keep raising the index, and each of them still returns
            // false.
            if (++index >= list.CountItems()) {
                _ = false;
            } else {
                current = list[index];
                _ = true;
            }

            return _;
        }

        public void Reset() {
            index = -1;
        }
        void IDisposable.Dispose() {
        }
        public T Current {
            get {
                return current;
            }
        }
        object IEnumerator.Current {
            get {
                object _ =  Current;
                return _;
            }
        }
    }
}

/*
 * A generic list that keeps its items in a private List<T> and forwards adding, removing, lookup,
 * indexing and copying to it; the non-generic members go through casts of that list. Enumeration
 * goes through ListCollectionEnumerator, which walks the items by index using CountItems and the
 * indexer rather than the enumerator of List<T>. As a result, changes made during enumeration are
 * not detected: items added during a foreach are visited, and removing the current item shifts the
 * next one into its slot, so that item is skipped.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
namespace SqlCommandTranslation {
    internal class ListCollection<T> : IList<T>, ICollection<T>, IEnumerable<T>, IList, ICollection, IEnumerable {
        /// <summary>
        /// This is the only store behind every member; the indexer, Count and the enumerator all
        /// read it directly or through CountItems.
        /// </summary>
        private List<T> items = new List<T>();
        public ListCollection() {
        }

        public void Add(T a) {
            items.Add(a);
        }
        /// <summary>
        /// Both GetEnumerator implementations return a new ListCollectionEnumerator positioned
        /// before the first item.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            IEnumerator _ =  GetItemEnumerator();
            return _;
        }
        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            IEnumerator<T> _ =  GetItemEnumerator();
            return _;
        }

        #region IEnumeratro<LeafInofo>の実装

        /// <summary>
        /// 列挙子を返す
        /// </summary>
        /// <returns>列挙子</returns>
        public ListCollectionEnumerator<T> GetItemEnumerator() {
            return new ListCollectionEnumerator<T>(this);
        }

        /// <summary>
        /// An index outside 0..Count-1 makes List&lt;T&gt; throw ArgumentOutOfRangeException, for
        /// both get and set.
        /// </summary>
        public T this[int index] {
            get {
                return items[index];
            }
            set {
                items[index] = value;
            }
        }
        /// <summary>
        /// Returns the live item count; the enumerator checks it again on every MoveNext.
        /// </summary>
        public int CountItems() {
            return items.Count;
        }

        public bool Contains(T a) {
            return items.Contains(a);
        }

        /// <summary>
        /// すべての項目のリストをクリア
        /// </summary>
        public virtual void Clear() {
            items.Clear();
        }

        /// <summary>
        /// リストのインデックスを返す
        /// </summary>
        /// <param name="a">indexを調べる対象となるオブジェクト</param>
        /// <returns>インデックス番号</returns>
        public int IndexOf(T a) {
            return items.IndexOf(a);
        }
        #endregion

        #region Ilist<LeafInfo>の実装

        /// <summary>
        /// Returns the same value as CountItems, which satisfies both the ICollection and the
        /// ICollection&lt;T&gt; contracts.
        /// </summary>
        public int Count {
            get {
                int _;
                _ = this.CountItems();
                return _;
            }
        }

        /// <summary>
        /// リストの指定した位置にある要素を削除
        /// </summary>
        /// <param name="index">削除する要素のインデックス</param>
        public void RemoveAt(int index) {
            items.RemoveAt(index);
        }

        /// <summary>
        /// Copies the items into a starting at index b; the array needs room for Count elements
        /// from that index on.
        /// </summary>
        public void CopyTo(T[] a, int b) {
            items.CopyTo(a, b);
        }

        /// <summary>
        /// ReadOnlyのときTrue
        /// </summary>
        bool IList.IsReadOnly {
            get {
                bool _;
                // List<T> reports false here and for IsFixedSize, so the non-generic view accepts
                // adds, inserts and removes.
                _ = ((IList) items).IsReadOnly;
                return _;
            }
        }
        /// <summary>
        /// サイズ固定の配列のときTrue
        /// </summary>
        bool IList.IsFixedSize {
            get {
                bool _;
                _ = ((IList) items).IsFixedSize;
                return _;
            }
        }
        /// <summary>
        /// 要素を取得
        /// </summary>
        object IList.this[int a] {
            get {
                object _;
                _ = ((IList) items)[a];
                return _;
            }
            // The non-generic setter, Add and Insert pass through the IList implementation of
            // List<T>, which throws ArgumentException when the value cannot be stored as a T.
            set {
                ((IList) items)[a] = value;
            }
        }
        /// <summary>
        /// 要素の削除
        /// </summary>
        /// <param name="a">削除する対象のオブジェクト</param>
        void IList.Remove(object a) {
            ((IList) items).Remove(a);
        }
        /// <summary>
        /// 要素を挿入
        /// </summary>
        /// <param name="a">挿入される位置のインデックス</param>
        /// <param name="b">indexで指定した位置に挿入されるオブジェクト</param>
        void IList.Insert(int a, object b) {
            ((IList) items).Insert(a, b);
        }

        /// <summary>
        /// インデックスを検索
        /// </summary>
        /// <param name="a">対象オブジェクト</param>
        int IList.IndexOf(object a) {
            int _;
            _ = ((IList) items).IndexOf(a);
            return _;
        }

        /// <summary>
        /// 含んでいるかどうか
        /// </summary>
        /// <param name="a">対象オブジェクト</param>
        bool IList.Contains(object a) {
            bool _;
            _ = ((IList) items).Contains(a);
            return _;
        }

        /// <summary>
        /// 要素の追加
        /// </summary>
        /// <param name="a">追加する対象のオブジェクト</param>
        int IList.Add(object a) {
            int _;
            // Returns the index where the item was appended, as IList.Add requires.
            _ = ((IList) items).Add(a);
            return _;
        }
        #endregion

        #region Icollectionの実装

        /// <summary>
        /// Copies into a typed or object array starting at index b; an array with an incompatible
        /// element type throws.
        /// </summary>
        void ICollection.CopyTo(System.Array a, int b) {
            ((ICollection) items).CopyTo(a, b);
        }

        /// <summary>
        /// 同期化されているか
        /// </summary>
        bool ICollection.IsSynchronized {
            get {
                bool _;
                _ = ((ICollection) items).IsSynchronized;
                return _;
            }
        }

        /// <summary>
        /// SyncRoot
        /// </summary>
        object ICollection.SyncRoot {
            get {
                object _;
                _ = ((ICollection) items).SyncRoot;
                return _;
            }
        }
        #endregion

        #region ICollection<LeafInofo>の実装

        /// <summary>
        /// ReadOnlyかどうか
        /// </summary>
        bool ICollection<T>.IsReadOnly {
            get {
                bool _;
                _ = ((ICollection<T>) items).IsReadOnly;
                return _;
            }
        }
        #endregion
        #region IList<LeafInofo>の実装

        /// <summary>
        /// Inserting at Count appends the item; any index above Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int a, T b) {
            items.Insert(a, b);
        }


        /// <summary>
        /// 要素の削除
        /// </summary>
        /// <param name="a">削除する対象のオブジェクト</param>
        /// <returns>要素を削除できた場合はtrue</returns>
        public bool Remove(T a) {
            bool _;
            // Removes only the first item equal to a and returns false when no item matches.
            _ = items.Remove(a);
            return _;
        }
        #endregion
    }
}

/*
 * A SortedMapBase ordered by each key's kv comparison under a QueryContext, with its keys and
 * values exposed as collections.
 */
using System;
using System.Collections.Generic;

namespace Archiving {
    internal class SortedMap<TKey, TValue> : SortedMapBase<TKey, TValue>, IOrderedMap<TKey, TValue> where TKey : IMapKey {
        public SortedMap(QueryContext a) : base(new KeyComparer(a)) {				
		}

        public ICollection<TKey> GetKeys() {
            return Keys;
        }

        public ICollection<TValue> GetValues() {
            return Values;
        }

        public sealed class KeyComparer : IComparer<TKey> {
			private QueryContext context;
			public KeyComparer(QueryContext a) {
				context = a;
			}

            public int Compare(TKey a, TKey c) {
                // A null first key equals another null and sorts before any non-null key; a null
                // second key is handed to kv as is.
                return a == null ? c == null ? 0 : -Int32.MaxValue : a.kv(c, context);
            }
        }
    }
}

/*
 * Stores key/value pairs in two ResultList instances whose positions match, with the limit kept in
 * capacity (20 by default). Every public method holds the monitor of the keys list, so both lists
 * are changed together under one lock. Get and Put call T on a pair's old position in both lists,
 * then put the pair at position 0 through U. Put also calls T on the last position when d on the
 * keys equals capacity.
 */
using System;

namespace DataProvider {
    internal class LruCache<nt, nf> {
        private int capacity;
        private ResultList<nt> keys;
        private ResultList<nf> values;
        public LruCache() : this(20) { }
        public LruCache(int size) {
            capacity = size;
            this.keys = new ResultList<nt>(size);
            this.values = new ResultList<nf>(size);
        }
        public bool Contains(nt key) {
            bool lockTaken = false;
            bool found;
            ResultList<nt> lockObject = default(ResultList<nt>);
            try {
                // Enter with a lockTaken flag lets the finally call Exit only when the lock was
                // actually acquired.
                System.Threading.Monitor.Enter((object)(lockObject = this.keys), ref lockTaken);
                found = this.keys.Contains((object)key);
            } finally {
                if (lockTaken) System.Threading.Monitor.Exit((object)lockObject);
            }
            return found;
        }
        public nf Get(nt key) {
            int index;
            nf value;
            bool lockTaken = false;
            nf result;
            ResultList<nt> lockObject = default(ResultList<nt>);
            bool exists;
            try {
                System.Threading.Monitor.Enter((object)(lockObject = this.keys), ref lockTaken);
                index = this.keys.IndexOf((object)key);
                exists = index >= 0;
                if (!exists) {
                    // A missing key throws DetailedException rather than returning a default.
                    // TryGetValue is the form that reports absence without throwing.
                    throw new DetailedException("LRUCache", "Invalid key.");
                }
                value = this.values.K(index);
                this.keys.T(index);
                this.values.T(index);
                this.keys.U(key, 0);
                this.values.U(value, 0);
                result = value;
            } finally {
                if (lockTaken) System.Threading.Monitor.Exit((object)lockObject);
            }
            return result;
        }
        public void Put(nt key, nf value) {
            int index;
            bool lockTaken = false;
            ResultList<nt> lockObject = default(ResultList<nt>);
            bool exists;
            try {
                System.Threading.Monitor.Enter((object)(lockObject = this.keys), ref lockTaken);
                index = this.keys.IndexOf((object)key);
                exists = index >= 0;
                if (exists) {
                    this.keys.T(index);
                    this.values.T(index);
                } else {
                    // Only a new key reaches this check. An existing key has its old position
                    // passed to T instead, so the count check does not apply to updates.
                    if (this.keys.d() == capacity) {
                        this.keys.T(this.keys.d() - 1);
                        this.values.T(this.values.d() - 1);
                    }
                }
                this.keys.U(key, 0);
                this.values.U(value, 0);
            } finally {
                if (lockTaken) System.Threading.Monitor.Exit((object)lockObject);
            }
        }
        public bool TryGetValue(nt key, nf[] result) {
            ResultList<nt> lockObject = default(ResultList<nt>);
            bool lockTaken, found;
            // The caller supplies an array of length at least one to receive the value in element
            // 0. A null or empty array throws before the key is examined.
            if (!((result != null) && (!(result.Length < 1)))) {
                throw new DetailedException("LRUCache", "No space to return value.");
            }
            // The first Contains runs outside this method's lock, so the check is repeated after
            // Enter because another thread may change the lists in between. Contains and Get take
            // the same monitor again, which Monitor allows for the thread that already holds it.
            if (!Contains(key)) {
                found = false;
            } else {
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter((object)(lockObject = this.keys), ref lockTaken);
                    if (Contains(key)) {
                        result[0] = this.Get(key);
                        found = true;
                    } else {
                        found = false;
                    }
                } finally {
                    if (lockTaken) System.Threading.Monitor.Exit((object)lockObject);
                }
            }
            return found;
        }
    }
}

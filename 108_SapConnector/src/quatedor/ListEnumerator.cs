/*
 * Walks an ArrayList forward one element at a time. It reads the list live, so elements added
 * after creation are still seen, and a null list behaves as empty.
 */
namespace quatedor {
    using System;
    using System.Collections;
    internal class ListEnumerator {
        private int position;
        private System.Collections.ArrayList list;
        internal ListEnumerator() {
            this.position = 0;
            this.list = null;
        }
        internal ListEnumerator(System.Collections.ArrayList list) {
            this.position = 0;
            this.list = list;
        }
        /// <summary>
        /// Returns the element at the cursor and advances the cursor. When the list is null or used
        /// up it throws NoMoreElementsException, so call GU first.
        /// </summary>
        public virtual object Gn() {
            object value;
            if (this.list == null || this.position >= this.list.Count) {
                throw new NoMoreElementsException();
            }
            value = this.list[this.position++];
            return value;
        }
        public virtual bool GU() {
            bool hasMore;
            if (this.list == null || this.position >= this.list.Count) {
                hasMore = false;
            } else {
                hasMore = true;
            }
            return hasMore;
        }
    }
}

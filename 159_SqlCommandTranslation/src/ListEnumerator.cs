/*
 * Hands out the items of an ArrayList one at a time through HasNext and NextItem, advancing
 * position by one per item. The constructor leaves the list null; in that state HasNext returns
 * false and NextItem throws NoMoreElementsException.
 */
using System;
using System.Collections;
namespace SqlCommandTranslation {
    internal class ListEnumerator {
        private int position;
        private ArrayList items;
        internal ListEnumerator() {
            position = 0;
            items = null;
        }

        public virtual object NextItem() {
            object _;
            bool r = (items != null) && (position <= items.Count);
            if (!r) {
                throw new NoMoreElementsException();
            }

            _ =  items[position++];
            return _;
        }

        public virtual bool HasNext() {
            bool _;
            bool r = (items != null) && (position < items.Count);
            if (r) {
                _ = true;
            } else {
                _ = false;
            }

            return _;
        }
    }
}

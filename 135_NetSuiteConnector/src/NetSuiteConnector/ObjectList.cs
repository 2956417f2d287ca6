namespace NetSuiteConnector {
    /// <summary>
    ///A list of objects based on the ArrayList class.
    /// </summary>
    internal class ObjectList: System.Collections.ArrayList {
        public ObjectList() : base() {
		}

        /// <param name="collection"></param>
		public ObjectList(System.Collections.ICollection collection) : base(collection) {
		}

        /// <param name="size"></param>
        public ObjectList(int size) : base(size) {
		}

        /// <summary>Gets the Count of the List</summary>
        /// <returns>the count of the List</returns>
        internal int GetCount() {
            return Count;
        }

        /// <summary>Sets the Count of the List</summary>
        /// <param name="newCount">the new count of the list</param>
        internal void SetCount(int newCount) {
            bool shrink = newCount < Count;

            if (shrink) {
                RemoveRange(newCount, Count - newCount);
            } else {
                while (newCount > Count) {
                    Add(null);
                }
            }
        }

        /// <param name="value">The Object to enter at the specified index</param>
        /// <param name="index">The zero - based index at which value should be inserted</param>
		internal virtual void InsertAt(object value, int index) {
            Insert(index, value);
		}

        /// <param name="value">The Object to enter at the end of the list</param>
        internal virtual void Append(object value) {
            Add(value);
        }

        /// <param name="collection">A ICollection containing elements to be added to the list</param>
        internal virtual void AppendRange(System.Collections.ICollection collection) {
            AddRange(collection);
        }

		internal virtual void InsertValue(int index, object value) {
			InsertAt(value, index);
        }

        /// <param name="value">The object to assign to the element at the specified index</param>
        /// <param name="index">The zero - based index of the element to assign an object to</param>
		internal virtual void ReplaceAt(object value, int index) {
            this[index] = value;
        }

		/// <returns>true if the list is empty</returns>
		internal bool IsEmpty() {
			return Count == 0;
		}

        /// <param name="index">index of the element to return</param>
        /// <returns>the element at position index</returns>
		internal object GetAt(int index) {
			return this[index];
		}

        /// <param name="index">Index of the element to return from the IList</param>
        /// <returns>The element at the specified index</returns>
		internal object ItemAt(int index) {
			return this[index];
		}

        /// <summary>Removes the specified object from the IList</summary>
        /// <param name="value">Object to be removed from the list</param>
        /// <returns>True if the Object was removed successfully, false if it was not</returns>
        internal virtual bool RemoveValue(object value) {
            int index = IndexOf(value);
            bool removed;
            bool missing = index < 0;

            if (missing) {
				return false;
            } else {
                RemoveAt(IndexOf(value));
            }

            removed = true;
            return removed;
        }

        /// <summary>Remove an element from the List</summary>
        /// <param name="index">The zero - based index of the element to remove</param>
        internal virtual void RemoveIndex(int index) {
            RemoveAt(index);
        }

        /// <returns>A System.String of the elements in the list</returns>
		public override string ToString() {
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			builder.Append('[');

			int index = 0;

			while (index < Count) {
				bool notFirst = index > 0;

				if (notFirst) {
					builder.Append(", ");
				}

				builder.Append(this[index].ToString());

				index++;
			}

            builder.Append(']');

            return builder.ToString();
		}

        /// <returns>A shallow copy of all elements in the list</returns>
        public override object Clone() {
            object copy = new ObjectList(this);

			return copy;
		}
	}
}

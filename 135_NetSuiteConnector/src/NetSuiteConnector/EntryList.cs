/*
 * Keeps a list of AtomEntry objects in step with the children of Source: each insert, add, remove
 * or clear also changes the matching entry element under Source. A list index is mapped to a child
 * position by adding the position of the first "entry" child.
 */
namespace NetSuiteConnector {
    internal sealed class EntryList: ObjectList, System.ICloneable {
        internal XmlNode Source;

		internal EntryList(XmlNode source): base() {
            Source = source;
		}

		/// <summary>
		/// Returns the index of the first "entry" child, or 0 when there is none. With children
		/// title, id, entry the offset is 2, so list index 1 maps to child 3.
		/// </summary>
		private int GetEntryOffset() {
			int index = 0;

            int count = Source.GetChildCount();

            while (index < count) {
                bool notEntry = !Source.GetChildAt(index).GetQualifiedName().Equals("entry");

                if (!notEntry) {
                    break;
                }

                index++;
            }

			int offset = index == count ? 0 : index;

			return offset;
		}

        public override void Insert(int index, object value) {
			int offset = GetEntryOffset();

			Source.InsertChildAt(((AtomEntry)value).GetElement(), offset + index);
			base.Insert(index, value);
        }

        public override int Add(object value) {
            Source.AppendChild(((AtomEntry)value).GetElement());

            int index = base.Add(value);

            return index;
        }

        /// <summary>
        /// Removes every child named "entry", including ones not added through this list.
        /// </summary>
        public override void Clear() {
            while (Source.FindChild("entry") != null) {
                Source.RemovePath("entry");
            }

            base.Clear();
        }

        internal override bool RemoveValue(object value) {
            Source.RemoveNode(((AtomEntry)value).GetElement());

            bool removed = base.RemoveValue(value);

            return removed;
        }

        internal override void RemoveIndex(int index) {
            int offset = GetEntryOffset();

            Source.RemoveAt(offset + index);
            base.RemoveIndex(index);
        }

        internal override void InsertAt(object value, int index) {
            int offset = this.GetEntryOffset();
            Source.InsertChildAt(((AtomEntry)value).GetElement(), offset + index);
            base.InsertAt(value, index);
        }
	}
}

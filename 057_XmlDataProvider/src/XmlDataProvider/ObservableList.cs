using System.Collections.Generic;

namespace XmlDataProvider {
	/// <summary>
	/// A list read by position: H gives the count, P the item at an index and T appends another list.
	/// </summary>
	internal class ObservableList<TItem> : List<TItem> {
		public int H() {
			return Count;
		}
		public TItem P(int index) {
			return this[index];
		}
		public void T(ObservableList<TItem> items) {
			AddRange(items);
		}
	}
}

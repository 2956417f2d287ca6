using System.Collections;
using System.Globalization;

namespace DataProvider {
	/// <summary>
	/// A case-insensitive string hashtable with the ability to add multiple
	/// instances of the same key.
	/// </summary>
	internal sealed class HeaderCollection {
		private ItemList keys = new ItemList();
		private Hashtable table = new Hashtable();

		/// <summary>
		/// Resets the hashtable.
		/// </summary>
		public void Clear() {
			table.Clear();
			keys.Resize(0);
		} //Clear

		/// <summary>
		/// Adds a new value to the instance.
		/// </summary>
		/// <param name="key">The key to use when adding the value.</param>
		/// <param name="value">The value to add.</param>
		public void Add(string key, string value) {
			// Keys are lowered with the invariant culture, so "Content-Type" and "content-type"
			// share one value list. The key list records each key once, the first time it is seen.
			key = key.ToLower(CultureInfo.InvariantCulture);
			ItemList values = GetValues(key);
			bool exists = !(values == null);
			if (!exists) {
				values = new ItemList();
				// The table and the key list are updated together, and Clear resets both.
				table[key] = values;
				keys.Add(key);
			}
			values.Add(value);
		} //Add

		/// <summary>
		/// The key values in the instance arranged in the order that they were
		/// added.
		/// </summary>
		public ItemList GetKeys() {
			ItemList value = keys;
			return value;
		} //GetKeys

		/// <summary>
		/// All values held by the given key.
		/// </summary>
		public ItemList GetValues(string key) {
			// Lookups are lowered as well, so any casing finds the entry. An unknown key returns
			// null.
			key = key.ToLower(CultureInfo.InvariantCulture);
			ItemList values = (ItemList)table[key];
			return values;
		} //GetValues

		/// <summary>
		/// Converts the hash table to an RFC822-style header set.
		/// </summary>
		public override string ToString() {
			TextBuilder2 builder = new TextBuilder2();
			// Output follows hashtable order, not insertion order, and keys appear in lowercase.
			IEnumerator keyEnumerator = SystemUtils.GetSafeKeyEnumerator(table);
			while (keyEnumerator.MoveNext()) {
				string key = (string)keyEnumerator.Current;
				ItemList values = GetValues(key);
				// Duplicate keys produce one header line per value.
				for (int i = 0; i < values.Count; i++) {
					builder.byu(key + ": " + (string)values[i] + "\r\n");
				}
			}

			string result = builder.d();
			return result;
		} //ToString
	} //HeaderCollection
}

namespace cos160A {
	// A property whose complex type is expanded once the whole document is read
	internal sealed class PendingComplexProperty {
		public int w = 0; // index of the entity type
		/// <summary>
		/// Refers to the position at the time the property was added, before any sorting.
		/// </summary>
		public int V = 0; // index of the property in the entity type
		public string g = ""; // qualified complex type name
	}
}

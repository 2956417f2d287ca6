namespace cos160A {
	
	// A property of an entity type or complex type
	internal sealed class PropertyInfo {

		public string b = ""; // name
		public string r = ""; // type
		public string t = ""; // nullable
		public string Q = ""; // unicode
		public string l = ""; // required
		public string G = ""; // maxlength
		/// <summary>
		/// Set when the type was written as "Collection(...)".
		/// </summary>
		public bool T = false; // iscollection
		
		// the attributes of an element other than the standard ones
		public string i = ""; // Comma delimited list of names of Other Attributes
		/// <summary>
		/// Kept aligned by position with the list of names.
		/// </summary>
		public string p = ""; // Comma delimited list of values of Other Attributes
	}
}

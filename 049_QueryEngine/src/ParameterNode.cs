namespace QueryEngine {

	/// <summary>
	/// Contains a URI parameter (name, value pair).
	/// </summary>
	internal	sealed class ParameterNode {
		/// <summary>
		/// Identifier
		/// </summary>
		private	string name;

		/// <summary>
		/// Value
		/// </summary>
		private	object value;
	
		/// <summary>
		/// Creates a new instance of the <see cref="ParameterNode"/> class.
		/// </summary>
		/// <param name="a">Identifier</param>
		/// <param name="b">Value</param>
		public	ParameterNode(string a, object b) {
			this.name = a;
			this.value = b;
		}

		/// <summary>
		/// Returns the identifier
		/// </summary>
		/// <returns>Identifier</returns>
		public	string GetName() {
			string ret = this.name;
			return ret;
		}

		/// <summary>
		/// Checks whether the parameter is a single value or a list
		/// </summary>
		/// <returns>True if it is a single value</returns>
		public	bool IsString() {
			// Both quoted and bare values are strings, while a list is held as a CellBatch.
			bool ret = this.value is string;
			return ret;
		}

		/// <summary>
		/// Returns the size of a list
		/// </summary>
		/// <returns>Size</returns>
		public	int GetCount() {
			int ret;
			// A single value reports zero, so a loop over the children does nothing.
			if(this.value is CellBatch) ret = ((CellBatch) this.value).GetCount();
			else ret = 0;
			return ret;
		}

		/// <summary>
		/// Returns an list element
		/// </summary>
		/// <param name="i">Index</param>
		/// <returns>List element</returns>
		public	ParameterNode GetChild(int i) {
			// Valid only when the value is a list. A string value fails the cast.
			ParameterNode ret = (ParameterNode) ((CellBatch) this.value).GetItem(i);
			return ret;
		}

		/// <summary>
		/// Returns the value of a single parameter
		/// </summary>
		/// <returns>Value</returns>
		public	string AsString() {
			string ret;
			// A list value gives null here.
			if(this.value is string) ret = (string) this.value;
			else ret = null;
			return ret;
		}
	}
}

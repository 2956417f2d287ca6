namespace QueryEngine {

	/// <summary>
	/// Holds a named parameter value.
	/// </summary>
	internal	sealed class ParamEntry {
		/// <summary>
		/// Name
		/// </summary>
		internal	string Name;

		/// <summary>
		/// Value
		/// </summary>
		internal	string Value;

		/// <summary>
		/// Label
		/// </summary>
		internal	string Label;
	
		/// <summary>
		/// Creates a new instance of the <see cref="ParamEntry"/> class.
		/// </summary>
		public	ParamEntry() {
			// Intentionally left blank
		}

	}
}

namespace DataProvider {
	/// <summary>
	/// Represents a single part within a MIME Message.
	/// </summary>
	internal sealed class NameValuePair : BaseComponent {
		private string name = "";
		private string path = "";

		/// <summary>
		/// Constructs an empty part instance.
		/// </summary>
		public NameValuePair() {
		} //NameValuePair

		/// <summary>
		/// Constructs a part instance with the given header and content.
		/// </summary>
		public NameValuePair(string header, string content) {
			// The header is kept as name and the content as path. Neither is checked or copied.
			name = header;
			path = content;
		} //NameValuePair

		/// <summary>
		/// The header of the part.
		/// </summary>
		public string GetName() {
			string value = name;
			return value;
		} //GetName

		/// <summary>
		/// The content of the part.
		/// </summary>
		public string GetPath() {
			string value = path;
			return value;
		} //GetPath
	} //NameValuePair
}

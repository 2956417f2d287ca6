namespace XmlDataProvider {
	/// <summary>
	/// A parsed XML document that is walked by XPath: Jt moves to a path, vm gives the current path,
	/// vk the current element's name and JN tells whether a path exists.
	/// </summary>
	internal interface IXmlDocument {
		bool MatchesUri(string uri);
		void Jt(string xpath);
		string vm();
		string vk();
		bool JN(string xpath);
		/// <summary>The text of the current element.</summary>
		string GetText();
		/// <summary>The value of the current element's attribute, or null.</summary>
		string LookupMapping(string key);
	}
}

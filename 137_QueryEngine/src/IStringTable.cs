namespace QueryEngine {
	/// <summary>
	/// Has no setters, only reads: lookups, labels, descriptions, formats and tooltips by key, key,
	/// name, group and section lists, locale parts (language, country, variant), descriptive fields
	/// and raw data.
	/// </summary>
	internal interface IStringTable {
		bool IsEmpty();
		bool Contains(string key);
		string GetName();
		string[] GetKeys();
		string GetString(string key);
		string GetLanguage();
		string[] GetLanguages();
		string GetLabel(string key);
		string GetCountry();
		string GetVariant();
		string GetTitle();
		string GetDescription(string key);
		string[] GetCategories();
		int GetCount();
		string GetVersion();
		string GetAuthor();
		string GetDefault();
		string[] GetValues(string key);
		string GetEncoding();
		/// <summary>
		/// GetData returns a ByteArrayValue, while every other member returns a string, a string
		/// array, a count or a bool.
		/// </summary>
		QueryEngine.ByteArrayValue GetData();
		string GetComment(string key);
		string[] GetNames();
		string[] GetAliases(string key);
		string GetFormat(string key);
		string GetTooltip(string key);
		string[] GetGroups();
		string[] GetSections();
		string GetPrefix();
		string GetSuffix();
		string GetSource();
	}
}

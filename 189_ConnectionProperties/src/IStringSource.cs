namespace ConnectionProperties
{
	interface IStringSource
	{
		string[] GetAll();

		string GetPrefix(string key);

		string GetValue();
		string[] GetNames();
		string GetValue(string key);
		string GetHeader();
		string GetRaw();
		string GetSuffix();
		string GetHeader(string key);
		string[] GetTags();
		int GetCount();
		string GetPath();
		string GetDisplayName();
		string GetResult();
		string[] GetRange(string key);
		string GetLast();
		IByteSource GetSource();
		string GetAttribute(string key);
		string[] GetEntries();

		string[] GetMembers(string key);

		string GetAlias(string key);

		string GetBase(string key);

		string[] GetWords();

		string[] GetQualifiers();

		string GetKind();

		string GetJoined();

		string GetCategory();

		bool IsEmpty();
		bool Contains(string key);
		string GetFirst();
	}
}

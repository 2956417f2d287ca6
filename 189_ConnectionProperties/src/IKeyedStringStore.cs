namespace ConnectionProperties
{
	interface IKeyedStringStore
	{
		void Remove(string key);

		void Set(string key, string name, string value);

		/// <summary>
		/// Format has three overloads that differ in how the values are supplied: as a string
		/// array, as an IStringList, or as a single string.
		/// </summary>
		string Format(string key, string[] names, string[] values);

		string Format(string key, IStringList values, string[] names);

		string Format(string key, string value, string[] names);

		IStringList Get(string key);

		void Put(string key, IStringList values);
    }
}

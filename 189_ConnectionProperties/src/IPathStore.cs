namespace ConnectionProperties
{
	interface IPathStore
	{
		string GetValue(string path);

		void SetValue(string path, string value);

		void SetCount(string path, int count);

		void Remove(string path);

		bool Contains(string path);
    }
}

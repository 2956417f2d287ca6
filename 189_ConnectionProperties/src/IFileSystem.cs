namespace ConnectionProperties
{
	/// <summary>
	/// Every file system is also an IFileStore.
	/// </summary>
	interface IFileSystem : IFileStore
	{
		void Save(string directory, string name, string content);

		void Load(string directory, string name);

		void Replace(string source, string target);

		FileEntry[] ListFiles(string directory, string pattern, string filter);

		bool Exists(string directory, string name);

		string ReadText(string directory, string name);

		string GetText(string path);

		void Transfer(string directory, string source, string target);
    }
}

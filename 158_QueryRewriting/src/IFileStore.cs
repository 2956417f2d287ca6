/*
 * Extends IFileAccess with copy, move, folder creation and deletion, listing by pattern, existence
 * checks and URL lookup. Copy and Move take a single container for both source and target.
 */
namespace QueryRewriting {
	internal interface IFileStore : IFileAccess
	{
		void Copy(string container, string source, string target);

		void CreateFolder(string container, string path);

		void DeleteFolder(string container, string path);

		FileInfoEntry[] List(string container, string path, string pattern);

		bool Exists(string container, string path);

		string GetUrl(string container, string path);

		string GetContainer(string name);

		void Move(string container, string source, string target);
	}
}

/*
 * Extends IFileStore with copying, renaming, listing by pattern and filter, existence checks and
 * per-path attributes.
 */
namespace DataProvider
{
	internal interface IDirectoryStore : IFileStore
	{
		/// <summary>
		/// Copy takes a directory plus a source and target, while CopyFile takes only a source and
		/// target.
		/// </summary>
		void Copy(string directory, string source, string target);
		/// <summary>
		/// Rename sits beside the inherited Move, and both take a source and a target.
		/// </summary>
		void Rename(string source, string target);
		void CopyFile(string source, string target);
		FileItem[] List(string directory, string pattern, string filter);
		bool Exists(string directory, string name);
		string GetAttribute(string path, string name);
		string GetParent(string path);
		void SetAttribute(string path, string name, string value);
	}
}

using System.IO;

namespace ConnectionProperties
{
	interface IFileStore
	{
		Stream OpenRead(string directory, string name, bool binary);

		/// <summary>
		/// The bool selects append mode for writes. For reads, a separate bool selects binary mode.
		/// </summary>
		Stream OpenWrite(string directory, string name, bool append);

		void Copy(string source, string target);

		void Delete(string path);

		void CreateDirectory(string path);

		string GetFullPath(string path);

		long GetSize(string path);
    }
}

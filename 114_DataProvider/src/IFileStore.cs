/*
 * File store that opens streams by directory and name, and moves, deletes, creates directories,
 * resolves full paths and reads lengths by path.
 */
using System.IO;

namespace DataProvider
{
	internal interface IFileStore
	{
		/// <summary>
		/// Stream implements IDisposable, so whoever receives one should dispose it; the shared and
		/// append flags select how it is opened.
		/// </summary>
		Stream OpenRead(string directory, string name, bool shared);
		Stream OpenWrite(string directory, string name, bool append);
		void Move(string source, string target);
		void Delete(string path);
		void CreateDirectory(string path);
		string GetFullPath(string path);
		long GetLength(string path);
	}
}
